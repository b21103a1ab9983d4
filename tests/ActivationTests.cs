/*
 * xUnit tests in the shared "database" collection that check activation handling in LicenseDataEF
 * and ActivationsRepository against the migrated MySQL database. Every test makes its own product,
 * license and activations with fresh Guids, so tests sharing the one database don't see each
 * other's rows as their own. Writes go through one Caller. Checks are mostly read back through a
 * second Caller with its own context, so they reflect what reached the database, not entities
 * still tracked in memory.
 */
using Security.License.Models;
using Xunit;

namespace Security.License.Tests
{
    [Collection("database")]
    public class ActivationTests
    {
        /// <summary>
        /// Builds a request that matches the license's key, product and company. The tests then
        /// change one field to make it fail a single check.
        /// </summary>
        private static NewActivationRequest Request(LicenseInfo license, string hardwareID = "hw-1") => new NewActivationRequest
        {
            LicenseKey = license.LicenseKey, ProductGuid = license.ProductGuid, CompanyName = license.CompanyName,
            HardwareID = hardwareID, HardwareName = "Name", HardwareDescription = "Description"
        };

        [Fact]
        public async Task CreateNewActivationStoresTheRequest()
        {
            using var caller = new Caller();
            var license = await caller.NewLicense(await caller.NewProduct());
            // The license is made a trial with an end date before the activation exists. The
            // assertion below then expects IsTrial and DateExpires to be taken from the license.
            license.IsTrial = true;
            license.DateValidUntil = new DateTime(2030, 1, 31);
            await caller.Data.UpdateLicenseKeysAsync(license);

            var activation = await caller.Data.CreateNewActivationAsync(Request(license));

            using var other = new Caller();
            var stored = await other.Data.GetActivationKeyInfoAsync(activation.ActivationKey);
            // Generated keys must fit the 50-character ActivationKey column.
            Assert.InRange(stored.ActivationKey.Length, 1, 50);
            // IsOffline is expected false because Request leaves it at its default.
            Assert.Equal((license.LicenseKey, license.ProductGuid, "hw-1", "Name", "Description", false, true, (DateTime?)license.DateValidUntil),
                (stored.LicenseKey, stored.ProductGuid, stored.HardwareID, stored.HardwareName, stored.HardwareDescription,
                 stored.IsOffline, stored.IsTrial, stored.DateExpires));
        }

        [Fact]
        public async Task CreateNewActivationRefusesUnknownInactiveOrForeignRequests()
        {
            using var caller = new Caller();
            var license = await caller.NewLicense(await caller.NewProduct());

            // Each of these three requests differs from a valid one in exactly one field, and each
            // is expected to be refused with null.
            var unknownLicense = Request(license);
            unknownLicense.LicenseKey = "unknown";
            var otherCompany = Request(license);
            otherCompany.CompanyName = "Other";
            var unknownProduct = Request(license);
            unknownProduct.ProductGuid = Guid.NewGuid();
            Assert.Null(await caller.Data.CreateNewActivationAsync(unknownLicense));
            Assert.Null(await caller.Data.CreateNewActivationAsync(otherCompany));
            Assert.Null(await caller.Data.CreateNewActivationAsync(unknownProduct));

            // The same company-mismatched request is expected to succeed once it is marked
            // offline, so the company check is expected not to apply to offline requests.
            otherCompany.IsOffline = true;
            Assert.NotNull(await caller.Data.CreateNewActivationAsync(otherCompany));

            license.IsActive = false;
            await caller.Data.UpdateLicenseKeysAsync(license);
            // hw-1 already has an activation from the offline request. A new id keeps the refusal
            // from being masked by the reuse of an existing device's activation.
            Assert.Null(await caller.Data.CreateNewActivationAsync(Request(license, "hw-2")));
        }

        [Fact]
        public async Task CreateNewActivationReusesADevicesActivationAndKeepsToTheSeats()
        {
            using var caller = new Caller();
            var license = await caller.NewLicense(await caller.NewProduct(), seats: 2);

            var first = await caller.Data.CreateNewActivationAsync(Request(license, "hw-1"));
            // A second request for hw-1 is expected to return the existing key rather than take
            // another seat.
            Assert.Equal(first.ActivationKey, (await caller.Data.CreateNewActivationAsync(Request(license, "hw-1"))).ActivationKey);
            Assert.NotNull(await caller.Data.CreateNewActivationAsync(Request(license, "hw-2")));
            // With 2 seats held by hw-1 and hw-2, a third device is refused. The count of 2 shows
            // the repeated hw-1 request took no seat.
            Assert.Null(await caller.Data.CreateNewActivationAsync(Request(license, "hw-3")));
            Assert.Equal(2, await caller.Data.GetNumberOfActiveSeatsAsync(license.LicenseKey));
        }

        [Fact]
        public async Task UpdateAnActivationTheContextTracksOrNot()
        {
            using var caller = new Caller();
            var activation = await caller.NewActivation(await caller.NewLicense(await caller.NewProduct()));
            var disabled = new DateTime(2025, 5, 1);

            // Not tracked by this context: the whole activation is written.
            using (var other = new Caller())
                await other.Data.UpdateActivationKeyAsync(new ActivationInfo
                {
                    ActivationKey = activation.ActivationKey, LicenseKey = activation.LicenseKey,
                    ProductGuid = activation.ProductGuid, HardwareID = "hw-changed"
                });
            // A separate context confirms that the untracked update reached the database.
            using (var other = new Caller())
                Assert.Equal("hw-changed", (await other.Data.GetActivationKeyInfoAsync(activation.ActivationKey)).HardwareID);

            // Tracked: DateDisabled and IsActive are copied onto the tracked activation.
            await caller.Data.UpdateActivationKeyAsync(new ActivationInfo
            {
                ActivationKey = activation.ActivationKey, IsActive = false, DateDisabled = disabled
            });
            // The object passed carried only the key and these two fields, and the read-back
            // checks just these two.
            using (var other = new Caller())
            {
                var stored = await other.Data.GetActivationKeyInfoAsync(activation.ActivationKey);
                Assert.Equal((false, (DateTime?)disabled), (stored.IsActive, stored.DateDisabled));
            }
        }

        [Fact]
        public async Task MarkAnActivationLastSeen()
        {
            using var caller = new Caller();
            var activation = await caller.NewActivation(await caller.NewLicense(await caller.NewProduct()));

            // The activation passed is the one this caller's context just loaded.
            await caller.Data.UpdateActivationKeyLastSeenAsync(await caller.Data.GetActivationKeyInfoAsync(activation.ActivationKey));

            using var other = new Caller();
            // NewActivation sets no DateLastSeen, and the test expects one after the last-seen
            // update.
            Assert.NotNull((await other.Data.GetActivationKeyInfoAsync(activation.ActivationKey)).DateLastSeen);
        }

        [Fact]
        public async Task ReadActivations()
        {
            using var caller = new Caller();
            var license = await caller.NewLicense(await caller.NewProduct());
            var activation = await caller.NewActivation(license);

            using var other = new Caller();
            // The activation's License navigation is expected to be loaded with it, from a context
            // that has never seen the license.
            Assert.Equal(license.CompanyName, (await other.Data.GetActivationKeyInfoAsync(activation.ActivationKey)).License.CompanyName);
            Assert.Null(await other.Data.GetActivationKeyInfoAsync("unknown"));
            Assert.Equal(activation.ActivationKey, Assert.Single(await other.Data.GetListOfActivationKeysForLicenseKeyAsync(license.LicenseKey)).ActivationKey);
            Assert.Empty(await other.Data.GetListOfActivationKeysForLicenseKeyAsync("unknown"));
            // Contains rather than an exact list, because the shared database also holds other
            // tests' activations.
            Assert.Contains(await other.Activations.GetAllActivationKeysAsync(), a => a.ActivationKey == activation.ActivationKey);
        }

        [Fact]
        public async Task CountActiveSeatsAndFindADevicesActiveActivation()
        {
            using var caller = new Caller();
            var license = await caller.NewLicense(await caller.NewProduct());
            var activation = await caller.NewActivation(license, "hw-1");
            var inactive = await caller.NewActivation(license, "hw-2");
            inactive.IsActive = false;
            await caller.Data.UpdateActivationKeyAsync(inactive);

            using var other = new Caller();
            // Only the active hw-1 activation counts. An unknown license key yields 0 rather than
            // an error.
            Assert.Equal(1, await other.Data.GetNumberOfActiveSeatsAsync(license.LicenseKey));
            Assert.Equal(0, await other.Data.GetNumberOfActiveSeatsAsync("unknown"));
            // A match needs the license key, the product and the hardware id together. Changing
            // any one, or pointing at an inactive activation, gives null.
            Assert.Equal(activation.ActivationKey,
                (await other.Data.HasActiveActivationKeyAsync(license.LicenseKey, license.ProductGuid, "hw-1")).ActivationKey);
            Assert.Null(await other.Data.HasActiveActivationKeyAsync(license.LicenseKey, license.ProductGuid, "hw-2"));
            Assert.Null(await other.Data.HasActiveActivationKeyAsync(license.LicenseKey, Guid.NewGuid(), "hw-1"));
            Assert.Null(await other.Data.HasActiveActivationKeyAsync("unknown", license.ProductGuid, "hw-1"));
        }

        [Fact]
        public async Task IsActivationValid()
        {
            using var caller = new Caller();
            var license = await caller.NewLicense(await caller.NewProduct());
            var valid = await caller.NewActivation(license, "hw-1");
            var expired = await caller.NewActivation(license, "hw-2");
            // An expiry date of yesterday makes the activation invalid even though it stays
            // active.
            expired.DateExpires = DateTime.Now.AddDays(-1);
            await caller.Data.UpdateActivationKeyAsync(expired);
            var inactive = await caller.NewActivation(license, "hw-3");
            inactive.IsActive = false;
            await caller.Data.UpdateActivationKeyAsync(inactive);

            Assert.True(await caller.Data.IsActivationValidAsync(valid.ActivationKey));
            Assert.False(await caller.Data.IsActivationValidAsync(expired.ActivationKey));
            Assert.False(await caller.Data.IsActivationValidAsync(inactive.ActivationKey));
            Assert.False(await caller.Data.IsActivationValidAsync("unknown"));

            // Deactivating the license invalidates an activation that was valid on its own, so
            // validity depends on the license as well.
            license.IsActive = false;
            await caller.Data.UpdateLicenseKeysAsync(license);
            Assert.False(await caller.Data.IsActivationValidAsync(valid.ActivationKey));
        }

        [Fact]
        public async Task DeleteAnActivation()
        {
            using var caller = new Caller();
            var activation = await caller.NewActivation(await caller.NewLicense(await caller.NewProduct()));

            // DeleteActivation reports true when it removed a row and false for an unknown key.
            Assert.True(await caller.Activations.DeleteActivation(activation.ActivationKey));
            Assert.False(await caller.Activations.DeleteActivation("unknown"));
            using var other = new Caller();
            Assert.Null(await other.Data.GetActivationKeyInfoAsync(activation.ActivationKey));
        }
    }
}
