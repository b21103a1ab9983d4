/*
 * Manages product records through a shared LicenseDBContext and finds them by their Guid. Adding
 * does nothing new when the Guid already exists: it returns the stored product instead of
 * inserting a second one.
 */
using Microsoft.EntityFrameworkCore;
using Security.License.Data.Interfaces;
using Security.License.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Security.License.Data
{
    public class ProductsRepository : IProductsRepository
    {
        private readonly LicenseDBContext _context;
        public ProductsRepository(LicenseDBContext context)
        {
            _context = context;
        }
        public async Task<IEnumerable<ProductInfo>> GetAllProducts()
        {
            return await _context.Products.ToListAsync();
        }

        public async Task<ProductInfo> GetProductByGuidAsync(Guid guid)
        {
            // Returns null when no product has this Guid.
            return await _context.Products.Where(p => p.Guid == guid).FirstOrDefaultAsync();
        }

        public async Task<ProductInfo> AddProductAsync(ProductInfo product)
        {
            // When a product with this Guid is already stored, it is returned as it is and the
            // argument's other values are ignored.
            var dbProduct = await _context.Products.Where(p => p.Guid == product.Guid).FirstOrDefaultAsync();
            if (dbProduct != null)
                return dbProduct;
            await _context.Products.AddAsync(product);
            _context.SaveChanges();
            return product;
        }

        public async Task<bool> DeleteProductAsync(Guid guid)
        {
            var product = await _context.Products.Where(p => p.Guid == guid).FirstOrDefaultAsync();
            // An unknown Guid gives false and nothing is removed.
            if (product == null)
                return false;
            _context.Products.Remove(product);
            _context.SaveChanges();
            return true;
        }

        public async Task<ProductInfo> UpdateProductAsync(ProductInfo product)
        {
            // Update marks every column of the passed product as modified, so the whole record is
            // written.
            _context.Products.Update(product);
            await _context.SaveChangesAsync();
            return product;
        }
    }
}
