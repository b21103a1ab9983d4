/*
 * Reads and writes customer licenses through a shared LicenseDBContext, and each change is saved
 * at once with SaveChangesAsync. Most reads load the license's Product and Activations in the same
 * query, so callers get the full record.
 */
using Microsoft.EntityFrameworkCore;
using Security.License.Data.Interfaces;
using Security.License.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Security.License.Data
{
    public class LicensesRepository : ILicensesRepository
    {
        private readonly LicenseDBContext _context;
        public LicensesRepository(LicenseDBContext context)
        {
            _context = context;
        }
        public async Task<IEnumerable<LicenseInfo>> GetAllLicenses()
        {
            return await _context.Licenses
                .Include(l => l.Product).Include(l => l.Activations)
                .ToListAsync();
        }

        /// <summary>
        /// Matches CompanyName as the database compares strings, and an unknown company gives an
        /// empty list.
        /// </summary>
        public async Task<IEnumerable<LicenseInfo>> GetLicensesForCompanyAsync(string company)
        {
            return await _context.Licenses
                .Where(l => l.CompanyName == company)
                .Include(l => l.Product).Include(l => l.Activations)
                .ToListAsync();
        }

        /// <summary>
        /// Unlike the other reads, this one includes neither Product nor Activations, so those
        /// navigation properties stay unloaded unless the context already tracks them.
        /// </summary>
        public async Task<IEnumerable<LicenseInfo>> GetActiveLicenses()
        {
            return await _context.Licenses
                .Where(l => l.IsActive == true)
                .ToListAsync();
        }

        public async Task<LicenseInfo> AddLicenseAsync(LicenseInfo license)
        {
            await _context.Licenses.AddAsync(license);
            await _context.SaveChangesAsync();
            return license;
        }

        public async Task<bool> DeleteLicenseAsync(string licenseKey)
        {
            // FindAsync looks up by primary key and returns an instance the context already tracks
            // before it queries the database.
            var license = await _context.Licenses.FindAsync(licenseKey);
            // An unknown key gives false and nothing is removed.
            if (license == null)
                return false;

            _context.Licenses.Remove(license);
            await _context.SaveChangesAsync();
            return true;
        }

        public async Task<LicenseInfo> GetLicenseAsync(string licenseKey)
        {
            return await _context.Licenses
                .Include(l=>l.Product).Include(l=>l.Activations)
                .FirstOrDefaultAsync(l => l.LicenseKey == licenseKey);
        }

        public async Task<LicenseInfo> UpdateLicenseAsync(LicenseInfo license)
        {
            // Update attaches the passed license as modified, so all its columns are written, not
            // only the ones that changed.
            _context.Licenses.Update(license);
            await _context.SaveChangesAsync();
            return license;
        }
    }
}
