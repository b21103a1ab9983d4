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
        public async Task<bool> HasActiveLicenseKeyAsync(Guid productGuid, string company)
        {
            bool isValid = false;

            var listOfLicense = await _licenses.GetLicensesForCompanyAsync(company);
            if (listOfLicense is null)
            {
                return isValid;
            }

            var license = listOfLicense.FirstOrDefault(l => l.ProductGuid == productGuid);

            if (license is null)
            {
                return false;
            }
            
            return license.IsActive;

        }

        public async Task<bool> HasActiveLicenseKeyAsync(string company)
        {
            bool isValid = false;

            var listOfLicense = await _licenses.GetLicensesForCompanyAsync(company);
            if (listOfLicense is null)
            {
                return isValid;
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
            var result = await _activations.GetActivationAsync(activationKey);

            return result;
        }

        public async Task<LicenseInfo?> GetLicenseKeyInfoAsync(string licenseKey)
        {

            var result = await _licenses.GetLicenseAsync(licenseKey);

            return result;
        }

        public async Task<IEnumerable<ActivationInfo>?> GetListOfActivationKeysForLicenseKeyAsync(string licenseKey)
        {

            var result = await _activations.GetAllActivationForLicenseKeyAsync(licenseKey);

            return result;
        }

        public async Task<IEnumerable<LicenseInfo>?> GetListOfLicenseKeysAsync()
        {

            var result = await _licenses.GetAllLicenses();

            return result;
        }

        public async Task<IEnumerable<ProductInfo>?> GetListOfProductsAsync()
        {
            var result = await _products.GetAllProducts();

            return result;
        }

        public async Task<int> GetNumberOfActiveSeatsAsync(string licenseKey)
        {
            var license = await _licenses.GetLicenseAsync(licenseKey);

            var result = license?.Activations?.Where(a => a.IsActive).Count() ?? 0;

            return result;
        }

        public async Task<ActivationInfo?> HasActiveActivationKeyAsync(string licenseKey, Guid productuGuid, string hardwareID)
        {
            var license = await _licenses.GetLicenseAsync(licenseKey);

            var activations = license?.Activations;
            if (activations is null)
            {
                return null;
            };

            var result = activations.Where(a => a.HardwareID == hardwareID
                && a.ProductGuid == productuGuid
                && a.IsActive).FirstOrDefault();

            return result;
        }

        public Task<bool> IsActivationValidAsync(string activationKey)
        {
            throw new NotImplementedException();
        }

        public async Task<ActivationInfo?> SaveActivationKeyAsync(ActivationInfo keyInfo)
        {
            var result = await _activations.AddActivation(keyInfo);

            return result;
        }

        public async Task<LicenseInfo?> SaveLicenseKeysAsync(LicenseInfo keyInfo)
        {
            var result = await _licenses.AddLicenseAsync(keyInfo);

            return result;
        }

        public async Task<ActivationInfo?> UpdateActivationKeyAsync(ActivationInfo keyInfo)
        {
            var result = await _activations.UpdateActivation(keyInfo);

            return result;
        }

        public async Task<ActivationInfo?> UpdateActivationKeyLastSeenAsync(ActivationInfo keyInfo)
        {
            keyInfo.DateLastSeen = DateTime.Now; 
            
            var result = await _activations.UpdateActivation(keyInfo);

            return result;
        }

        public async Task<LicenseInfo?> UpdateLicenseKeysAsync(LicenseInfo keyInfo)
        {
            var result = await _licenses.UpdateLicenseAsync(keyInfo);

            return result;
        }

        public async Task<ProductInfo?> GetProductByGuidAsync(Guid productGuid)
        {
            var result = await _products.GetProductByGuidAsync(productGuid);

            return result;
        }

        public Task<LicenseInfo?> CreateNewLicenseAsync(NewLicenseRequest request)
        {
            throw new NotImplementedException();
        }

        public Task<ActivationInfo?> CreateNewActivationAsync(NewActivationRequest request)
        {
            throw new NotImplementedException();
        }


    }
}
