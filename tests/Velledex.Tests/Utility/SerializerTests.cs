using System;
using System.IO;
using Velledex.Dragon.Utility;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class SerializerTests
    {
        [Fact]
        public void ExceptionsComeBackWithTheirTypeAndMessage()
        {
            Exception thrown;
            try
            {
                throw new InvalidOperationException("outer", new IOException("inner"));
            }
            catch (Exception ex)
            {
                thrown = ex;
            }

            var text = Serializer.Serialize(thrown);
            var back = (Exception)Serializer.Deserialize(text, typeof(Exception));

            Assert.IsType<InvalidOperationException>(back);
            Assert.Equal("outer", back.Message);
            Assert.IsType<IOException>(back.InnerException);
            Assert.Equal("inner", back.InnerException.Message);
        }
    }
}
