/*
 * xUnit tests in the "database" collection that check license creation, storage, lookup and
 * deletion through LicenseDataEF and LicensesRepository. Each test makes its own product and
 * licenses with fresh Guids and unique company names. Results are read back through a second
 * Caller, so they come from the database and not from the writing context's tracked entities.
 * Queries over all licenses are checked with Contains, because the shared database holds other
 * tests' rows.
 */
using Security.License.Models;
using Xunit;

namespace Security.License.Tests
{
    [Collection("database")]
    public class LicenseTests
    {
        [Fact]
        public async Task CreateNewLicenseStoresTheRequest()
        {
            using var caller = new Caller();
            var product = await caller.NewProduct();
            var until = new DateTime(2030, 1, 31);

            // Every optional field is set, so the read-back can show each one was stored as
            // requested.
            var license = await caller.Data.CreateNewLicenseAsync(new NewLicenseRequest
            {
                CompanyName = "Acme", ProductGuid = product.Guid, IsTrial = true,
                NumberOfDaysInTrial = 30, DateValidUntil = until, NumberOfSeats = 5
            });

            using var other = new Caller();
            var stored = await other.Data.GetLicenseKeyInfoAsync(license.LicenseKey);
            // A generated key must fit the 50-character LicenseKey column.
            Assert.InRange(stored.LicenseKey.Length, 1, 50);
            // The casts give both tuples the same element types, so Assert.Equal compares them by
            // value.
            Assert.Equal(("Acme", product.Guid, true, (ushort?)30, (DateTime?)until, (ushort)5),
                (stored.CompanyName, stored.ProductGuid, stored.IsTrial, stored.NumberOfDaysInTrial, stored.DateValidUntil, stored.NumberOfSeats));
            // A second request with the same company and product is expected to get a different
            // key.
            Assert.NotEqual(license.LicenseKey, (await caller.Data.CreateNewLicenseAsync(
                new NewLicenseRequest { CompanyName = "Acme", ProductGuid = product.Guid })).LicenseKey);
        }

        [Fact]
        public async Task CreateNewLicenseNeedsACompanyAndAStoredProduct()
        {
            using var caller = new Caller();
            var product = await caller.NewProduct();

            // An empty company name is refused, and so is a product Guid that was never stored.
            Assert.Null(await caller.Data.CreateNewLicenseAsync(new NewLicenseRequest { CompanyName = "", ProductGuid = product.Guid }));
            Assert.Null(await caller.Data.CreateNewLicenseAsync(new NewLicenseRequest { CompanyName = "Acme", ProductGuid = Guid.NewGuid() }));
        }

        [Fact]
        public async Task SaveAndUpdateALicense()
        {
            using var caller = new Caller();
            var license = await caller.NewLicense(await caller.NewProduct());

            license.NumberOfSeats = 9;
            await caller.Data.UpdateLicenseKeysAsync(license);

            using var other = new Caller();
            Assert.Equal(9, (await other.Data.GetLicenseKeyInfoAsync(license.LicenseKey)).NumberOfSeats);
        }

        [Fact]
        public async Task ReadLicenses()
        {
            using var caller = new Caller();
            var product = await caller.NewProduct();
            var license = await caller.NewLicense(product);
            // A second license of the same product is made inactive, so the active-only and
            // all-license queries can be told apart.
            var inactive = await caller.NewLicense(product);
            inactive.IsActive = false;
            await caller.Data.UpdateLicenseKeysAsync(inactive);
            var activation = await caller.NewActivation(license);

            using var other = new Caller();
            var read = await other.Data.GetLicenseKeyInfoAsync(license.LicenseKey);
            Assert.Equal(product.Guid, read.Product.Guid);
            // GetLicenseKeyInfoAsync is expected to load the Product and Activations navigations
            // with the license.
            Assert.Equal(activation.ActivationKey, Assert.Single(read.Activations).ActivationKey);
            Assert.Null(await other.Data.GetLicenseKeyInfoAsync("unknown"));
            // The full list includes inactive licenses.
            Assert.Contains(await other.Data.GetListOfLicenseKeysAsync(), l => l.LicenseKey == inactive.LicenseKey);
            // Each company name is unique to one NewLicense call, so exactly one license is
            // expected.
            Assert.Equal(license.LicenseKey, Assert.Single(await other.Licenses.GetLicensesForCompanyAsync(license.CompanyName)).LicenseKey);
            Assert.Empty(await other.Licenses.GetLicensesForCompanyAsync("unknown"));
            var active = await other.Licenses.GetActiveLicenses();
            Assert.Contains(active, l => l.LicenseKey == license.LicenseKey);
            Assert.DoesNotContain(active, l => l.LicenseKey == inactive.LicenseKey);
        }

        [Fact]
        public async Task HasActiveLicenseForAnyOrOneProduct()
        {
            using var caller = new Caller();
            var product = await caller.NewProduct();
            var license = await caller.NewLicense(product);

            // The overload without a Guid looks at any product of the company, while the one with
            // a Guid looks only at that product.
            Assert.True(await caller.Data.HasActiveLicenseKeyAsync(license.CompanyName));
            Assert.True(await caller.Data.HasActiveLicenseKeyAsync(product.Guid, license.CompanyName));
            Assert.False(await caller.Data.HasActiveLicenseKeyAsync(Guid.NewGuid(), license.CompanyName));
            Assert.False(await caller.Data.HasActiveLicenseKeyAsync("unknown"));

            license.IsActive = false;
            await caller.Data.UpdateLicenseKeysAsync(license);
            // Deactivating the company's only license turns the answer to false.
            Assert.False(await caller.Data.HasActiveLicenseKeyAsync(license.CompanyName));
        }

        [Fact]
        public async Task DeleteALicense()
        {
            using var caller = new Caller();
            var license = await caller.NewLicense(await caller.NewProduct());

            // Deleting an existing key reports true. Repeating the delete reports false rather
            // than throwing.
            Assert.True(await caller.Licenses.DeleteLicenseAsync(license.LicenseKey));
            Assert.False(await caller.Licenses.DeleteLicenseAsync(license.LicenseKey));
            using var other = new Caller();
            Assert.Null(await other.Data.GetLicenseKeyInfoAsync(license.LicenseKey));
        }
    }
}
