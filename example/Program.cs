// Joins the library as a caller does: registers a product, issues a license for a company and
// activates each hardware id on it.
// Usage: dotnet run --project example -- "<connection string>" "<company>" <hardware id>...
using Microsoft.EntityFrameworkCore;
using Security.License.Data;
using Security.License.Data.DataBase;
using Security.License.Models;

// The program needs the connection string, the company and at least one hardware id. It exits with
// 1 otherwise.
if (args.Length < 3)
{
    Console.Error.WriteLine("usage: example \"<connection string>\" \"<company>\" <hardware id>...");
    return 1;
}

var connectionString = args[0];
var company = args[1];

// Passing the connection string to AutoDetect makes it connect to the server to read its version
// before the context is built.
using var context = new LicenseDBContext(new DbContextOptionsBuilder<LicenseDBContext>()
    .UseMySql(connectionString, ServerVersion.AutoDetect(connectionString)).Options);
// Migrate applies any pending migrations, so the tables exist before any repository touches them.
context.Database.Migrate();

var products = new ProductsRepository(context);
// All three repositories share one context, so LicenseDataEF's reads and writes go through one
// change tracker.
var data = new LicenseDataEF(new LicensesRepository(context), new ActivationsRepository(context), products);

// A fresh Guid each run adds a new product every time the program runs.
var product = await products.AddProductAsync(new ProductInfo { Guid = Guid.NewGuid(), Name = "Example product" });
var license = await data.CreateNewLicenseAsync(new NewLicenseRequest { CompanyName = company, ProductGuid = product.Guid });
if (license is null)
{
    Console.Error.WriteLine("the license was refused");
    return 1;
}

// Every argument from the third one on is treated as a hardware id, and each is also used as its
// display name.
foreach (var hardwareID in args.Skip(2))
{
    var activation = await data.CreateNewActivationAsync(new NewActivationRequest
    {
        LicenseKey = license.LicenseKey,
        ProductGuid = product.Guid,
        CompanyName = company,
        HardwareID = hardwareID,
        HardwareName = hardwareID
    });
    // A refused activation is reported, and the loop goes on with the next id.
    if (activation is null)
        Console.WriteLine($"{hardwareID}: activation refused");
    else
        Console.WriteLine($"{hardwareID}: {activation.ActivationKey} valid: {await data.IsActivationValidAsync(activation.ActivationKey)}");
}

Console.WriteLine($"license {license.LicenseKey}: {await data.GetNumberOfActiveSeatsAsync(license.LicenseKey)} active seats");
return 0;
