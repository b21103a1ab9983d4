/*
 * Describes a license keyed by LicenseKey, with its seat limit, its trial and validity dates, and
 * the activations that use its seats.
 */
using System.ComponentModel.DataAnnotations;

namespace Security.License.Models
{
	public class LicenseInfo
	{
		[Key]
		[Required]
		[MaxLength(50)]
		public string LicenseKey { get; set; }

		public Guid ProductGuid { get; set; }

		[MaxLength(50)]
		public string ProductVersion { get; set; }

		[MaxLength(100)]
		public string CompanyName { get; set; }

		public ushort? NumberOfDaysInTrial { get; set; }

		public ushort NumberOfSeats { get; set; } = 2;

		/// <summary>
		/// Counts only the activations loaded into Activations that have IsActive set, and gives 0
		/// when the list is not loaded; three loaded activations with two of them active give 2.
		/// </summary>
		public ushort NumberOfActiveSeats
		{
			get
			{
				if (this.Activations == null)
					return 0;

				return (ushort)this.Activations.Where(a => a.IsActive).Count();
			}
		}

		public bool IsTrial { get; set; }

		public DateTime? DateValidUntil { get; set; }

		public DateTime? DateDisabled { get; set; }

		public List<ActivationInfo>? Activations { get; set; }

		public ProductInfo? Product { get; set; }

		public DateTime DateCreated { get; set; } = DateTime.Now;

		public DateTime DateModified { get; set; } = DateTime.Now;

		public bool IsActive { get; set; } = true;

		[MaxLength(10)]
		public string TemplateID { get; set; } = "v1";
	}
}
