/*
 * Table-driven checks of the static ValidationObject format validators; each row pairs an input
 * with the expected result.
 */
using Utilities;
using Xunit;

namespace DPS.Tests
{
    public class ValidationObjectTests
    {
        [Theory]
        [InlineData("a.b@example.com", true)]
        [InlineData("not-an-email", false)]
        [InlineData(null, true)]
        public void Email(string email, bool valid)
        {
            Assert.Equal(valid, ValidationObject.ValidEmail(email));
        }

        [Theory]
        [InlineData("0912345678", true)]
        [InlineData("1912345678", false)]
        [InlineData("091234567", false)]
        [InlineData("09123a5678", false)]
        [InlineData(" ", false)]
        public void PhoneNumber(string number, bool valid)
        {
            Assert.Equal(valid, ValidationObject.ValidPhoneNumber(number));
        }

        [Theory]
        [InlineData("123456789", true)]
        [InlineData("123456789012", true)]
        [InlineData("1234567890", false)]
        [InlineData("12345678a", false)]
        [InlineData("", false)]
        public void Cmnd(string cmnd, bool valid)
        {
            Assert.Equal(valid, ValidationObject.ValidCMND(cmnd));
        }

        [Theory]
        [InlineData("5f1b2c3d4e5f6a7b8c9d0e1f", true, true)]
        [InlineData("000000000000000000000000", true, false)]
        [InlineData("5f1b2c", false, true)]
        [InlineData("", false, false)]
        public void ObjectId(string id, bool valid, bool nonZero)
        {
            Assert.Equal(valid, ValidationObject.ValidObjectId(id));
            Assert.Equal(nonZero, ValidationObject.ValidNonZeroObjectId(id));
        }
    }
}
