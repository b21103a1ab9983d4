/*
 * Returns the company, the product Guid and the key of a created license.
 */
namespace Security.License.Models
{
	public class NewLicenseResponse
	{
		public string CompanyName { get; set; }

		public Guid ProductGuid { get; set; }

		public string LicenseKey { get; set; }
	}
}
