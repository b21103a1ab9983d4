namespace Security.License.Models
{
	public class NewActivationKeyRequest
	{
		/// <summary>
		/// Required
		/// </summary>
		public string LicenseKey { get; set; }

		/// <summary>
		/// HardwareID is required for non-offline trial activation keys. But they're ignored for regular (paid) offline keys. 
		/// </summary>
		public string? HardwareID { get; set; }

		/// <summary>
		/// Required
		/// </summary>
		public Guid ProductGuid { get; set; }

		/// <summary>
		/// Defaults to false.
		/// </summary>
		public bool IsOffline { get; set; }

		/// <summary>
		/// Defaults to false.
		/// </summary>
		public bool IsTrial { get; set; }

		/// <summary>
		/// Ignored when IsTrial is false.
		/// </summary>
		public DateTime? DateValidUntil { get; set; }
	}


	public class NewActivationKeyRequest_v1 : NewActivationKeyRequest
	{
		public ushort ProductVersion { get; set; } = 1;

		public ushort ProductID { get; set; }
	}
	public class NewActivationKeyRequest_v2 : NewActivationKeyRequest
	{
	}
}
