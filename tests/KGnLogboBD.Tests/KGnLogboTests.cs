using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KGnLogboBD.Tests
{
    [Collection("Servidor")]
    public class KGnLogboTests
    {
        private readonly ServidorFixture servidor;

        public KGnLogboTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void ProgramLogin_AceptaUnUsuarioYRechazaElVacio()
        {
            KGnLogbo cliente = new KGnLogbo();
            cliente.Set_Appserver("localhost", servidor.Puerto);
            object datos;
            string error;

            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.NotEmpty(error);
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);
            cliente.Dispose();
        }
    }
}
