/*
 * Carries the input for creating a license key. Only CompanyName is left unmarked as obsolete, and
 * the versioned subclasses add numeric product fields or nothing at all.
 */
namespace Security.License.Models
{
	public class NewLicenseKeyRequest
	{
		/// <summary>
		/// Reading or setting these marked members produces compiler warnings.
		/// </summary>
		[Obsolete("Futurue licenses are only linked to a CompanyName")]
		public Guid ProductGuid { get; set; }

		public string CompanyName { get; set; }

		[Obsolete("Futurue licenses are only linked to a CompanyName")]
		public bool IsTrial { get; set; }

		[Obsolete("Futurue licenses are only linked to a CompanyName")]
		public ushort? NumberOfDaysValid { get; set; }

		[Obsolete("Futurue licenses are only linked to a CompanyName")]
		public DateTime? DateValidUntil { get; set; }
	}

	public class NewLicenseKeyRequest_v1 : NewLicenseKeyRequest
	{
		public ushort ProductID { get; set; }
		public ushort ProductVersion { get; set; }
	}

	public class NewLicenseKeyRequest_v2 : NewLicenseKeyRequest
	{
	}
}
