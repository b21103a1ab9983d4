/*
 * Test infrastructure shared by every test class in the "database" collection. Database is the
 * collection fixture: xUnit builds it once, which drops and re-migrates the MySQL test database
 * before any test runs. Caller wires a fresh context, the three repositories and LicenseDataEF
 * together, as the library's callers do. Its helpers store a product, license or activation with
 * fresh Guids. Each Caller owns its context and disposes it, so tests open a second Caller to read
 * back what was written.
 */
using Microsoft.EntityFrameworkCore;
using Security.License.Data;
using Security.License.Data.DataBase;
using Security.License.Models;
using Xunit;

namespace Security.License.Tests
{
    /// <summary>
    /// Drops the test database and creates it again with Database.Migrate(), once for all tests.
    /// The connection string comes from LICENSE_TEST_DB, by default the server that test.sh starts.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Setting LICENSE_TEST_DB replaces the local default connection string.
        /// </summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("LICENSE_TEST_DB")
            ?? "Server=127.0.0.1;Port=3306;Database=license_test;User ID=license;Password=license";

        /// <summary>
        /// AutoDetect connects once, when the type is first used, and every context reuses the
        /// result. If the server is unreachable, the static initializer throws, so any test
        /// touching Database fails with a type-initialization error.
        /// </summary>
        private static readonly ServerVersion Version = ServerVersion.AutoDetect(ConnectionString);

        public Database()
        {
            using var context = NewContext();
            // Dropping first clears rows and migration history left by earlier runs, so Migrate
            // starts from an empty database. ProductTests relies on this when it expects exactly
            // one applied migration.
            context.Database.EnsureDeleted();
            context.Database.Migrate();
        }

        public static LicenseDBContext NewContext() => new LicenseDBContext(
            new DbContextOptionsBuilder<LicenseDBContext>().UseMySql(ConnectionString, Version).Options);
    }

    /// <summary>
    /// The collection name ties this fixture to the test classes marked [Collection("database")].
    /// xUnit creates one Database for all of them and does not run those classes in parallel with
    /// each other.
    /// </summary>
    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<Database>
    {
    }

    /// <summary>
    /// The classes joined as a caller joins them: one context, the three repositories over it and
    /// LicenseDataEF over those.
    /// </summary>
    public class Caller : IDisposable
    {
        /// <summary>
        /// Each Caller gets a new context, so two Callers never share tracked entities.
        /// </summary>
        public LicenseDBContext Context { get; } = Database.NewContext();
        public ProductsRepository Products { get; }
        public LicensesRepository Licenses { get; }
        public ActivationsRepository Activations { get; }
        public LicenseDataEF Data { get; }

        public Caller()
        {
            Products = new ProductsRepository(Context);
            Licenses = new LicensesRepository(Context);
            Activations = new ActivationsRepository(Context);
            Data = new LicenseDataEF(Licenses, Activations, Products);
        }

        public async Task<ProductInfo> NewProduct() =>
            await Products.AddProductAsync(new ProductInfo { Guid = Guid.NewGuid(), Name = "Product" });

        /// <summary>
        /// This uses SaveLicenseKeysAsync, not CreateNewLicenseAsync, so the key is chosen here.
        /// The Guid in the company name makes every license's company unique, so a company lookup
        /// finds exactly one license.
        /// </summary>
        public async Task<LicenseInfo> NewLicense(ProductInfo product, ushort seats = 2) =>
            await Data.SaveLicenseKeysAsync(new LicenseInfo
            {
                LicenseKey = Guid.NewGuid().ToString(),
                ProductGuid = product.Guid,
                CompanyName = "Company " + Guid.NewGuid(),
                NumberOfSeats = seats
            });

        /// <summary>
        /// The activation key is chosen here rather than generated by the library.
        /// </summary>
        public async Task<ActivationInfo> NewActivation(LicenseInfo license, string hardwareID = "hw-1") =>
            await Data.SaveActivationKeyAsync(new ActivationInfo
            {
                ActivationKey = Guid.NewGuid().ToString(),
                LicenseKey = license.LicenseKey,
                ProductGuid = license.ProductGuid,
                HardwareID = hardwareID
            });

        /// <summary>
        /// Only the context is disposed, and the repositories and LicenseDataEF built over it are
        /// not used after it.
        /// </summary>
        public void Dispose() => Context.Dispose();
    }
}
