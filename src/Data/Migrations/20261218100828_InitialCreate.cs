/*
 * Creates the MySQL schema the license library runs on: a Products table, a Licenses table that
 * references it, and an Activations table that references both. Up sets utf8mb4 as the database
 * character set and tags every string column with it. It then creates the tables in dependency
 * order so each foreign key finds its principal table, and adds an index on every foreign-key
 * column. Each foreign key cascades on delete, so removing a product or license also removes the
 * rows that hang off it. Down drops the tables in the reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Security.License.Data.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The database-level character set only sets the default, so each string column and
            // table below repeats the annotation to keep utf8mb4 explicit.
            migrationBuilder.AlterDatabase()
                .Annotation("MySql:CharSet", "utf8mb4");

            // Products is keyed by its Guid, stored as char(36) text with an ASCII collation. ID,
            // Version and Name are nullable, so a product row needs nothing but the Guid.
            migrationBuilder.CreateTable(
                name: "Products",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    ID = table.Column<ushort>(type: "smallint unsigned", nullable: true),
                    Name = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Version = table.Column<ushort>(type: "smallint unsigned", nullable: true),
                    TemplateID = table.Column<string>(type: "varchar(10)", maxLength: 10, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // The Guid is the only key or unique constraint on Products, so two products
                    // may share an ID, Name or Version.
                    table.PrimaryKey("PK_Products", x => x.Guid);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // LicenseKey is the primary key and is limited to 50 characters, and the tests check
            // generated keys against that range. NumberOfSeats is a non-null unsigned smallint, 0
            // to 65535, matching the ushort it maps to.
            migrationBuilder.CreateTable(
                name: "Licenses",
                columns: table => new
                {
                    LicenseKey = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ProductGuid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    ProductVersion = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CompanyName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NumberOfDaysInTrial = table.Column<ushort>(type: "smallint unsigned", nullable: true),
                    NumberOfSeats = table.Column<ushort>(type: "smallint unsigned", nullable: false),
                    IsTrial = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    DateValidUntil = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    DateDisabled = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    DateModified = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    IsActive = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    TemplateID = table.Column<string>(type: "varchar(10)", maxLength: 10, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Licenses", x => x.LicenseKey);
                    // Deleting a product deletes every license of it.
                    table.ForeignKey(
                        name: "FK_Licenses_Products_ProductGuid",
                        column: x => x.ProductGuid,
                        principalTable: "Products",
                        principalColumn: "Guid",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each activation must name a license, because LicenseKey is non-null. It also stores
            // its own ProductGuid, which the second foreign key checks against Products
            // independently of the license. Properties is longtext, so it has no length cap,
            // unlike the varchar columns.
            migrationBuilder.CreateTable(
                name: "Activations",
                columns: table => new
                {
                    ActivationKey = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LicenseKey = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    HardwareID = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    HardwareName = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    HardwareDescription = table.Column<string>(type: "varchar(255)", maxLength: 255, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IP = table.Column<string>(type: "varchar(40)", maxLength: 40, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateLastSeen = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    VersionLastSeen = table.Column<string>(type: "varchar(30)", maxLength: 30, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsTrial = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IsOffline = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    DateExpires = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    DateDisabled = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    DateRevoked = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    ProductGuid = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    ProductVersion = table.Column<string>(type: "varchar(50)", maxLength: 50, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Properties = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateCreated = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    DateModified = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    IsActive = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    TemplateID = table.Column<string>(type: "varchar(10)", maxLength: 10, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Activations", x => x.ActivationKey);
                    // Deleting a license deletes its activations.
                    table.ForeignKey(
                        name: "FK_Activations_Licenses_LicenseKey",
                        column: x => x.LicenseKey,
                        principalTable: "Licenses",
                        principalColumn: "LicenseKey",
                        onDelete: ReferentialAction.Cascade);
                    // A product delete therefore reaches activations twice: directly through this
                    // key, and through the cascade from Products to Licenses to Activations.
                    table.ForeignKey(
                        name: "FK_Activations_Products_ProductGuid",
                        column: x => x.ProductGuid,
                        principalTable: "Products",
                        principalColumn: "Guid",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // One index is created for each foreign-key column, so lookups of activations by
            // license, and of rows by product, don't scan the table.
            migrationBuilder.CreateIndex(
                name: "IX_Activations_LicenseKey",
                table: "Activations",
                column: "LicenseKey");

            migrationBuilder.CreateIndex(
                name: "IX_Activations_ProductGuid",
                table: "Activations",
                column: "ProductGuid");

            migrationBuilder.CreateIndex(
                name: "IX_Licenses_ProductGuid",
                table: "Licenses",
                column: "ProductGuid");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Activations goes first and Products last, because a table can't be dropped while a
            // foreign key in another table still points at it.
            migrationBuilder.DropTable(
                name: "Activations");

            migrationBuilder.DropTable(
                name: "Licenses");

            migrationBuilder.DropTable(
                name: "Products");
        }
    }
}
