using System;
using AppServerBridge;
using Xunit;

namespace AppServerBridge.Tests
{
    public class AppServerClientTests
    {
        [Fact]
        public void DisposeBeforeSetAppserverDoesNothing()
        {
            new AppServerClient().Dispose();
        }

        [Fact]
        public void DataRequestWithANonArrayThrowsInvalidCastUnwrapped()
        {
            AppServerClient lCliente = new AppServerClient();
            Assert.Throws<InvalidCastException>(() => lCliente.AS_DataRequest("prov", "dato"));
        }
    }
}
