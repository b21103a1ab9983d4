/*
 * Implements the license data facade by delegating to three injected repositories for licenses,
 * activations and products. Most members pass a key or object straight through to one repository.
 * The rest combine lookups into checks: whether a company holds an active license, whether an
 * activation is still valid, and how many seats are in use. The two create methods validate a
 * request against stored licenses and products, generate a GUID-string key and persist the new
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Security.License.Data.Interfaces;
using Security.License.Models;

namespace Security.License.Data.DataBase
{
    public class LicenseDataEF : ILicenseData
    {
        private readonly ILicensesRepository _licenses;
        private readonly IActivationsRepository _activations;
        private readonly IProductsRepository _products;


        public LicenseDataEF(ILicensesRepository licensesRepository,
            IActivationsRepository activationsRepository,
            IProductsRepository productsRepository)
        {
            _licenses = licensesRepository;
            _activations = activationsRepository;
            _products = productsRepository;
        }

        public string Name => "Entity Framework";

        public bool IsValidUser { get; private set; } = false;
        /// <summary>
        /// Only the first license for the company whose ProductGuid matches is checked, in the
        /// order the repository returns them. An inactive first match therefore yields false even
        /// if a later match is active. A null list or no match also yields false.
        /// </summary>
        public async Task<bool> HasActiveLicenseKeyAsync(Guid productGuid, string company)
        {
            var listOfLicense = await _licenses.GetLicensesForCompanyAsync(company);
            if (listOfLicense is null)
            {
                return false;
            }

            var license = listOfLicense.FirstOrDefault(l => l.ProductGuid == productGuid);

            if (license is null)
            {
                return false;
            }
            
            return license.IsActive;

        }

        /// <summary>
        /// Same check without the product filter: the result is the IsActive of whichever license
        /// the repository returns first for the company, or false when there is none.
        /// </summary>
        public async Task<bool> HasActiveLicenseKeyAsync(string company)
        {
            var listOfLicense = await _licenses.GetLicensesForCompanyAsync(company);
            if (listOfLicense is null)
            {
                return false;
            }

            var license = listOfLicense.FirstOrDefault();

            if (license is null)
            {
                return false;
            }

            return license.IsActive;

        }

        public async Task<ActivationInfo?> GetActivationKeyInfoAsync(string activationKey)
        {
            return await _activations.GetActivationAsync(activationKey);
        }

        public async Task<LicenseInfo?> GetLicenseKeyInfoAsync(string licenseKey)
        {

            return await _licenses.GetLicenseAsync(licenseKey);
        }

        public async Task<IEnumerable<ActivationInfo>?> GetListOfActivationKeysForLicenseKeyAsync(string licenseKey)
        {

            return await _activations.GetAllActivationForLicenseKeyAsync(licenseKey);
        }

        public async Task<IEnumerable<LicenseInfo>?> GetListOfLicenseKeysAsync()
        {

            return await _licenses.GetAllLicenses();
        }

        public async Task<IEnumerable<ProductInfo>?> GetListOfProductsAsync()
        {
            return await _products.GetAllProducts();
        }

        /// <summary>
        /// Counts active activations on the loaded license. A missing license or null Activations
        /// gives 0; for example, three activations with two active gives 2.
        /// </summary>
        public async Task<int> GetNumberOfActiveSeatsAsync(string licenseKey)
        {
            var license = await _licenses.GetLicenseAsync(licenseKey);

            return license?.Activations?.Where(a => a.IsActive).Count() ?? 0;
        }

        /// <summary>
        /// Returns the first active activation on the license that matches both hardware ID and
        /// product. It returns null when the license or its activations are missing or nothing
        /// matches. CreateNewActivationAsync relies on this to reuse an existing activation.
        /// </summary>
        public async Task<ActivationInfo?> HasActiveActivationKeyAsync(string licenseKey, Guid productGuid, string hardwareID)
        {
            var license = await _licenses.GetLicenseAsync(licenseKey);

            var activations = license?.Activations;
            if (activations is null)
            {
                return null;
            }

            return activations.Where(a => a.HardwareID == hardwareID
                && a.ProductGuid == productGuid
                && a.IsActive).FirstOrDefault();
        }

        /// <summary>
        /// An activation is valid only if it exists and is active, has no expiry or one not yet
        /// passed in local time, and belongs to an active license. A null License counts as
        /// invalid. For example, an active activation that expired yesterday returns false before
        /// its license is looked at.
        /// </summary>
        public async Task<bool> IsActivationValidAsync(string activationKey)
        {
            var activation = await _activations.GetActivationAsync(activationKey);

            if (activation is null || !activation.IsActive)
            {
                return false;
            }

            if (activation.DateExpires.HasValue && activation.DateExpires.Value < DateTime.Now)
            {
                return false;
            }

            return activation.License?.IsActive ?? false;
        }

        public async Task<ActivationInfo?> SaveActivationKeyAsync(ActivationInfo keyInfo)
        {
            return await _activations.AddActivation(keyInfo);
        }

        public async Task<LicenseInfo?> SaveLicenseKeysAsync(LicenseInfo keyInfo)
        {
            return await _licenses.AddLicenseAsync(keyInfo);
        }

        public async Task<ActivationInfo?> UpdateActivationKeyAsync(ActivationInfo keyInfo)
        {
            return await _activations.UpdateActivation(keyInfo);
        }

        /// <summary>
        /// DateLastSeen is stamped on the caller's own object before saving, so the passed instance
        /// is changed even if the update then fails.
        /// </summary>
        public async Task<ActivationInfo?> UpdateActivationKeyLastSeenAsync(ActivationInfo keyInfo)
        {
            keyInfo.DateLastSeen = DateTime.Now; 
            
            return await _activations.UpdateActivation(keyInfo);
        }

        public async Task<LicenseInfo?> UpdateLicenseKeysAsync(LicenseInfo keyInfo)
        {
            return await _licenses.UpdateLicenseAsync(keyInfo);
        }

        public async Task<ProductInfo?> GetProductByGuidAsync(Guid productGuid)
        {
            return await _products.GetProductByGuidAsync(productGuid);
        }

        /// <summary>
        /// Returns null without writing when the company name is null or empty or the product GUID
        /// is unknown. Otherwise it copies the request fields onto a new license keyed by a fresh
        /// GUID string and returns whatever the repository's add returns.
        /// </summary>
        public async Task<LicenseInfo?> CreateNewLicenseAsync(NewLicenseRequest request)
        {
            if (string.IsNullOrEmpty(request.CompanyName))
            {
                return null;
            }

            var product = await _products.GetProductByGuidAsync(request.ProductGuid);
            if (product is null)
            {
                return null;
            }

            var license = new LicenseInfo
            {
                LicenseKey = Guid.NewGuid().ToString(),
                CompanyName = request.CompanyName,
                ProductGuid = request.ProductGuid,
                IsTrial = request.IsTrial,
                NumberOfDaysInTrial = request.NumberOfDaysInTrial,
                DateValidUntil = request.DateValidUntil,
                NumberOfSeats = request.NumberOfSeats
            };

            return await _licenses.AddLicenseAsync(license);
        }

        /// <summary>
        /// Checks run in order, and any failure returns null: the license exists and is active, the
        /// company matches unless the request is offline, and the product exists. An existing
        /// active activation for the same license, product and hardware is then returned as is,
        /// before the seat check, so re-activating one machine never needs a free seat.
        /// </summary>
        public async Task<ActivationInfo?> CreateNewActivationAsync(NewActivationRequest request)
        {
            var license = await _licenses.GetLicenseAsync(request.LicenseKey);
            if (license is null || !license.IsActive)
            {
                return null;
            }

            if (!request.IsOffline && request.CompanyName != license.CompanyName)
            {
                return null;
            }

            var product = await _products.GetProductByGuidAsync(request.ProductGuid);
            if (product is null)
            {
                return null;
            }

            var existing = await HasActiveActivationKeyAsync(request.LicenseKey, request.ProductGuid, request.HardwareID);
            if (existing is not null)
            {
                return existing;
            }

            // Seats are full once active seats reach the limit. For example, NumberOfSeats 5 with
            // NumberOfActiveSeats 5 refuses a new machine, while 4 allows it.
            if (license.NumberOfActiveSeats >= license.NumberOfSeats)
            {
                return null;
            }

            // Trial status and expiry are taken from the license, not the request, so
            // IsActivationValidAsync later treats this activation as expired after the license's
            // DateValidUntil.
            var activation = new ActivationInfo
            {
                ActivationKey = Guid.NewGuid().ToString(),
                LicenseKey = request.LicenseKey,
                ProductGuid = request.ProductGuid,
                HardwareID = request.HardwareID,
                HardwareName = request.HardwareName,
                HardwareDescription = request.HardwareDescription,
                IsOffline = request.IsOffline,
                IsTrial = license.IsTrial,
                DateExpires = license.DateValidUntil
            };

            return await _activations.AddActivation(activation);
        }


    }
}
