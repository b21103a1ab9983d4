/*
 * Describes one activation of a product on a machine. It is keyed by ActivationKey and linked by
 * LicenseKey and ProductGuid to its license and product, and it holds dates for expiry, disabling
 * and revocation.
 */
using System.ComponentModel.DataAnnotations;

namespace Security.License.Models
{
	public class ActivationInfo
	{
		[Key]
		[Required]
		[MaxLength(50)] 
		public string ActivationKey { get; set; }

		[MaxLength(50)]
		public string? LicenseKey { get; set; }

		[MaxLength(50)]
		public string HardwareID { get; set; }

		[MaxLength(100)]
		public string HardwareName { get; set; }

		[MaxLength(255)]
		public string HardwareDescription { get; set; }

		[MaxLength(40)]
		public string? IP { get; set; }

		public DateTime? DateLastSeen { get; set; }

		[MaxLength(30)]
		public string? VersionLastSeen { get; set; }

		public bool IsTrial { get; set; }

		public bool IsOffline { get; set; }

		public DateTime? DateExpires { get; set; }

		public DateTime? DateDisabled { get; set; }

		/// <summary>
		/// This navigation is filled from LicenseKey, and the context makes the link required.
		/// </summary>
		public LicenseInfo? License { get; set; }

		public DateTime? DateRevoked { get; set; }

		[Required]
		public Guid ProductGuid { get; set; }

		[MaxLength(50)]
		public string ProductVersion { get; set; }

		public ProductInfo Product { get; set; }

		public string? Properties { get; set; }

		/// <summary>
		/// These defaults use the local time taken when the object is constructed, not when it is
		/// saved.
		/// </summary>
		public DateTime DateCreated { get; set; } = DateTime.Now;

		public DateTime DateModified { get; set; } = DateTime.Now;

		/// <summary>
		/// Rows that are active are the ones LicenseInfo counts as used seats.
		/// </summary>
		public bool IsActive { get; set; } = true;

		[MaxLength(10)]
		public string TemplateID { get; set; } = "v1";
	}
}
