/*
 * Declares the data-access contracts for licensing: ILicenseData is the facade, and the three
 * repository interfaces supply the stored licenses, activations and products behind it. Nullable
 * result types let a lookup or write report that nothing came back.
 */
using Security.License.Models;

namespace Security.License.Data.Interfaces
{
    /// <summary>
    /// Activation storage keyed by activation key string; LicenseDataEF uses its get,
    /// list-by-license, add and update members.
    /// </summary>
    public interface IActivationsRepository
    {

        Task<ActivationInfo?> GetActivationAsync(string activationKey);
        Task<IEnumerable<ActivationInfo>?> GetAllActivationForLicenseKeyAsync(string licenseKey);
        Task<ActivationInfo?> AddActivation(ActivationInfo activationInfo);
        Task<ActivationInfo?> UpdateActivation(ActivationInfo activationInfo);
        Task<bool> DeleteActivation(string activationKey);
        Task<IEnumerable<ActivationInfo>?> GetAllActivationKeysAsync();

    }

    /// <summary>
    /// In LicenseDataEF, the two create methods return null rather than throwing when a request is
    /// refused, and CreateNewActivationAsync may hand back an existing activation instead of a new
    /// one.
    /// </summary>
    public interface ILicenseData
    {
        Task<IEnumerable<ActivationInfo>?> GetListOfActivationKeysForLicenseKeyAsync(string licenseKey);
        Task<IEnumerable<ProductInfo>?> GetListOfProductsAsync();
        Task<IEnumerable<LicenseInfo>?> GetListOfLicenseKeysAsync();
        Task<LicenseInfo?> GetLicenseKeyInfoAsync(string licenseKey);
        Task<ActivationInfo?> GetActivationKeyInfoAsync(string activationKey);
        Task<int> GetNumberOfActiveSeatsAsync(string licenseKey);
        Task<LicenseInfo?> SaveLicenseKeysAsync(LicenseInfo keyInfo);
        Task<ActivationInfo?> SaveActivationKeyAsync(ActivationInfo keyInfo);
        Task<LicenseInfo?> UpdateLicenseKeysAsync(LicenseInfo keyInfo);
        Task<ActivationInfo?> UpdateActivationKeyAsync(ActivationInfo keyInfo);
        Task<ActivationInfo?> UpdateActivationKeyLastSeenAsync(ActivationInfo keyInfo);
        Task<bool> HasActiveLicenseKeyAsync(string company);
        Task<bool> HasActiveLicenseKeyAsync(Guid productGuid, string company);
        Task<bool> IsActivationValidAsync(string activationKey);
        Task<ActivationInfo?> HasActiveActivationKeyAsync(string licenseKey, Guid productGuid, string hardwareID);
        Task<ProductInfo?> GetProductByGuidAsync(Guid productGuid);
        string Name { get; }
        bool IsValidUser { get; }
        Task<LicenseInfo?> CreateNewLicenseAsync(NewLicenseRequest request);
        Task<ActivationInfo?> CreateNewActivationAsync(NewActivationRequest request);
    }

    /// <summary>
    /// License storage keyed by license key string. LicenseDataEF reads Activations from
    /// GetLicenseAsync results for its seat and hardware checks and treats a null collection as
    /// having none.
    /// </summary>
    public interface ILicensesRepository
    {

        Task<LicenseInfo?> GetLicenseAsync(string licenseKey);
        Task<IEnumerable<LicenseInfo>?> GetLicensesForCompanyAsync(string company);
        Task<IEnumerable<LicenseInfo>?> GetAllLicenses();
        Task<IEnumerable<LicenseInfo>?> GetActiveLicenses();
        Task<LicenseInfo?> AddLicenseAsync(LicenseInfo license);
        Task<LicenseInfo?> UpdateLicenseAsync(LicenseInfo license);
        Task<bool> DeleteLicenseAsync(string licenseKey);

    }
    /// <summary>
    /// Product lookup, used by LicenseDataEF to refuse license and activation requests for an
    /// unknown product GUID.
    /// </summary>
    public interface IProductsRepository
    {
        Task<ProductInfo?> GetProductByGuidAsync(Guid guid);
        Task<IEnumerable<ProductInfo>?> GetAllProducts();
    }
}
