/*
 * Holds the input for a new license, where CompanyName is required and the product, trial and seat
 * fields are marked obsolete.
 */
namespace Security.License.Models
{
	public class NewLicenseRequest
	{
		/// <summary>
		/// Required
		/// </summary>
		public string CompanyName { get; set; }

		[Obsolete("Should be removed in the future")]
		public Guid ProductGuid { get; set; }

		[Obsolete("Should be removed in the future")]
		public bool IsTrial { get; set; } = false;

		[Obsolete("Should be removed in the future")]
		public ushort? NumberOfDaysInTrial { get; set; }

		[Obsolete("Should be removed in the future")]
		public DateTime? DateValidUntil { get; set; }

		/// <summary>
		/// The default of 2 matches the default seat count on LicenseInfo.
		/// </summary>
		[Obsolete("Should be removed in the future")]
		public ushort NumberOfSeats { get; set; } = 2;
	}
}
