/*
 * Checks the data annotations on CreateShopTokenDto. A complete request passes. A request with an
 * overlong device ID, an overlong secret and no API key fails on exactly those three members.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Soldevo.RestServer.Contract;
using Xunit;

namespace Libraries.Tests
{
    public class ContractTests
    {
        static List<ValidationResult> Validate(object dto)
        {
            var results = new List<ValidationResult>();
            // Passing true validates all properties, so length limits are checked and not only
            // required fields.
            Validator.TryValidateObject(dto, new ValidationContext(dto), results, true);
            return results;
        }

        [Fact]
        public void ShopTokenRequestNeedsAllFieldsWithinTheirLengths()
        {
            var dto = new CreateShopTokenDto { DeviceId = "device-1", AccountingPartnerId = 3, ApiKey = "key", ApiSecret = "secret" };
            Assert.Empty(Validate(dto));

            dto.DeviceId = new string('d', 31);
            dto.ApiKey = null;
            dto.ApiSecret = new string('s', 33);
            // 31 characters are too many for DeviceId and 33 too many for ApiSecret. The member
            // names are sorted so the order of the results does not matter.
            Assert.Equal(new[] { "ApiKey", "ApiSecret", "DeviceId" },
                Validate(dto).SelectMany(r => r.MemberNames).OrderBy(n => n));
        }
    }
}
