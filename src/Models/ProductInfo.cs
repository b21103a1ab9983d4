/*
 * Describes a product keyed by Guid, with obsolete numeric ID and Version fields.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Security.License.Models
{
	public class ProductInfo
	{
		[Key]
		[Required]
		public Guid Guid { get; set; }

		[Obsolete("Use Guid instead")]
		public ushort? ID { get; set; }

		[MaxLength(50)]
		public string Name { get; set; }

		[JsonIgnore]
		public IEnumerable<ActivationInfo> Activations { get; set; }

		[Obsolete("Use GuiD instead")]
		public ushort? Version { get; set; }

		/// <summary>
		/// A product named "Editor" with Version 3 gives "Editor v3 [guid]", and without a version
		/// the " v3" part is left out.
		/// </summary>
		public override string ToString()
		{
			if (Version.HasValue)
				return $"{Name} v{Version} [{Guid}]";
			return $"{Name} [{Guid}]";
		}

		[MaxLength(10)]
		public string TemplateID { get; set; } = "v1";
	}
}
