/*
 * xUnit tests in the "database" collection that check the migrated schema and product handling.
 * The first test reads MySQL's information_schema to confirm that InitialCreate produced exactly
 * the tables, column counts and foreign keys the model expects. The rest store products through
 * ProductsRepository and read them back through LicenseDataEF in a second Caller, so results come
 * from the database. Each test uses fresh Guids, so tests sharing the database don't clash.
 */
using Microsoft.EntityFrameworkCore;
using Security.License.Models;
using Xunit;

namespace Security.License.Tests
{
    [Collection("database")]
    public class ProductTests
    {
        [Fact]
        public void MigrateCreatesTheSchemaTheSnapshotRecords()
        {
            using var context = Database.NewContext();

            // Because the fixture dropped the database, only InitialCreate has been applied. No
            // pending model changes means the entity model still matches the migration snapshot.
            Assert.Single(context.Database.GetAppliedMigrations());
            Assert.False(context.Database.HasPendingModelChanges());
            // SqlQueryRaw with a scalar element type reads the column named Value, hence the
            // alias. The migration history table is left out, so only the three model tables are
            // counted.
            var columns = context.Database.SqlQueryRaw<string>(
                "SELECT CONCAT(TABLE_NAME, ':', COUNT(*)) AS Value FROM information_schema.COLUMNS " +
                "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME <> '__EFMigrationsHistory' GROUP BY TABLE_NAME ORDER BY TABLE_NAME").ToList();
            // 20, 13 and 5 are the column counts the migration creates for each table.
            Assert.Equal(new[] { "Activations:20", "Licenses:13", "Products:5" }, columns);
            var foreignKeys = context.Database.SqlQueryRaw<string>(
                "SELECT CONSTRAINT_NAME AS Value FROM information_schema.REFERENTIAL_CONSTRAINTS " +
                "WHERE CONSTRAINT_SCHEMA = DATABASE() ORDER BY CONSTRAINT_NAME").ToList();
            // Three foreign keys are expected: two on Activations and one on Licenses.
            Assert.Equal(new[] { "FK_Activations_Licenses_LicenseKey", "FK_Activations_Products_ProductGuid", "FK_Licenses_Products_ProductGuid" }, foreignKeys);
        }

        [Fact]
        public async Task AddingAStoredGuidAgainGivesBackTheStoredProduct()
        {
            using var caller = new Caller();
            var guid = Guid.NewGuid();

            await caller.Products.AddProductAsync(new ProductInfo { Guid = guid, Name = "First" });
            // Adding a Guid that is already stored is not an error. The stored product comes back
            // unchanged, so the second name is dropped.
            var again = await caller.Products.AddProductAsync(new ProductInfo { Guid = guid, Name = "Second" });

            Assert.Equal("First", again.Name);
            using var other = new Caller();
            Assert.Equal("First", (await other.Data.GetProductByGuidAsync(guid)).Name);
        }

        [Fact]
        public async Task UpdateAndDeleteAProduct()
        {
            using var caller = new Caller();
            var product = await caller.NewProduct();

            product.Name = "Renamed";
            await caller.Products.UpdateProductAsync(product);
            using (var other = new Caller())
                Assert.Equal("Renamed", (await other.Data.GetProductByGuidAsync(product.Guid)).Name);

            // Deleting an existing product reports true, and deleting it again reports false.
            Assert.True(await caller.Products.DeleteProductAsync(product.Guid));
            Assert.False(await caller.Products.DeleteProductAsync(product.Guid));
            using (var other = new Caller())
                Assert.Null(await other.Data.GetProductByGuidAsync(product.Guid));
        }

        [Fact]
        public async Task ListAndFindProducts()
        {
            using var caller = new Caller();
            var product = await caller.NewProduct();

            using var other = new Caller();
            // Contains, because the shared database holds products from other tests.
            Assert.Contains(await other.Data.GetListOfProductsAsync(), p => p.Guid == product.Guid);
            Assert.Equal(product.Guid, (await other.Data.GetProductByGuidAsync(product.Guid)).Guid);
            Assert.Null(await other.Data.GetProductByGuidAsync(Guid.NewGuid()));
        }
    }
}
