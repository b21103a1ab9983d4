/*
 * Stores and reads device activations through a shared LicenseDBContext. Every read loads the
 * owning License together with the activation. Adds, updates and removals are written at once
 * with SaveChangesAsync. An update changes an activation the context already tracks when one
 * with the same key exists.
 */
using Microsoft.EntityFrameworkCore;
using Security.License.Data.Interfaces;
using Security.License.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Security.License.Data
{
    public class ActivationsRepository : IActivationsRepository
    {
        private readonly LicenseDBContext _context;
        public ActivationsRepository(LicenseDBContext context)
        {
            _context = context;
        }

        public async Task<ActivationInfo> AddActivation(ActivationInfo activationInfo)
        {
            await _context.Activations.AddAsync(activationInfo);
            await _context.SaveChangesAsync();

            return activationInfo;
        }

        public async Task<bool> DeleteActivation(string activationKey)
        {
            // Goes through GetActivationAsync, so the activation is fetched with its License and
            // becomes tracked, which Remove needs.
            var activation = await GetActivationAsync(activationKey);
            // A key with no matching activation gives false rather than an exception.
            if (activation == null)
                return false;

            _context.Activations.Remove(activation);
            await _context.SaveChangesAsync();

            return true;
        }

        public async Task<ActivationInfo> GetActivationAsync(string activationKey)
        {
            return await _context.Activations
                .Include(a=>a.License)
                .FirstOrDefaultAsync(a => a.ActivationKey == activationKey);
        }

        public async Task<IEnumerable<ActivationInfo>> GetAllActivationKeysAsync()
        {
            return await _context.Activations
                .Include(a => a.License)
                .ToListAsync();
        }

        public async Task<IEnumerable<ActivationInfo>> GetAllActivationForLicenseKeyAsync(string licenseKey)
        {
            return await _context.Activations
                .Include(a => a.License)
                .Where(a => a.LicenseKey == licenseKey)
                .ToListAsync();
        }

        public async Task<ActivationInfo> UpdateActivation(ActivationInfo activationInfo)
        {
            // An activation with this key may already be tracked, for example after
            // GetActivationAsync on this context. Attaching the passed instance with Update would
            // then clash with that tracked instance, so the tracked one is changed instead.
            var activation = _context.ChangeTracker.Entries<ActivationInfo>().Where(e => e.Entity.ActivationKey == activationInfo.ActivationKey).FirstOrDefault();
            if (activation!=null)
            {
                // Only DateDisabled and IsActive are copied onto the tracked entity, so other
                // changed fields of the argument are not written in this branch. The returned
                // object is the argument, not the tracked entity.
                activation.Entity.DateDisabled = activationInfo.DateDisabled;
                activation.Entity.IsActive = activationInfo.IsActive;
            }
            else
                _context.Activations.Update(activationInfo);
            await _context.SaveChangesAsync();
            return activationInfo;
        }
    }
}
