/*
 * Maps activations, licenses and products to Entity Framework Core tables, and sets their keys and
 * the two one-to-many links that tie each activation to a license and to a product.
 */
using Microsoft.EntityFrameworkCore;
using Security.License.Models;

namespace Security.License.Data
{
	public class LicenseDBContext : DbContext
	{
		public DbSet<ActivationInfo> Activations { get; set; }

		public DbSet<LicenseInfo> Licenses { get; set; }

		public DbSet<ProductInfo> Products { get; set; }

		public LicenseDBContext()
			: base()
		{
		}

		public LicenseDBContext(DbContextOptions options)
			: base(options)
		{
		}

		/// <summary>
		/// This is empty, so a database provider has to come in through the options constructor.
		/// </summary>
		protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
		{
		}

		protected override void OnModelCreating(ModelBuilder modelBuilder)
		{
			modelBuilder.Entity<ActivationInfo>().HasKey(a => a.ActivationKey);
			
			modelBuilder.Entity<LicenseInfo>().HasKey(l => l.LicenseKey);
			// This link is required, so each activation row must carry the LicenseKey of an
			// existing license.
			modelBuilder.Entity<LicenseInfo>()
				.HasMany(l => l.Activations)
				.WithOne(a => a.License)
				.HasForeignKey(a => a.LicenseKey)
				.IsRequired(true);

			modelBuilder.Entity<ProductInfo>().HasKey(p => p.Guid);
			modelBuilder.Entity<ProductInfo>()
				.HasMany(p => p.Activations)
				.WithOne(l => l.Product)
				.HasForeignKey(l => l.ProductGuid)
				.IsRequired();
		}
	}
}
