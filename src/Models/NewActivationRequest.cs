namespace Security.License.Models
{
	public class NewActivationRequest
	{
		public string LicenseKey { get; set; }

		public Guid ProductGuid { get; set; }

		public string HardwareID { get; set; }

		public string HardwareName { get; set; }

		public string HardwareDescription { get; set; }

		/// <summary>
		/// Required when requesting an online activation 
		/// </summary>
		public string CompanyName { get; set; }

		public bool IsOffline { get; set; } = false;
	}

	public class NewActivationRequest_v1 : NewActivationRequest
	{
		public string? HardwareDescr { get; set; }

		/// <summary>
		/// Required when requesting an online activation 
		/// </summary>
		public string? User { get; set; }

		/// <summary>
		/// Required when requesting an online activation 
		/// </summary>
		public string? Password { get; set; }
	}
}
