/*
 * Entity Framework Core context that maps the waste management tables to SQL Server. Options
 * passed to the constructor take precedence, then an explicit connection string, then the
 * DefaultConnection entry in user secrets. OnModelCreating sets column lengths, precisions,
 * defaults and relationships. It also seeds one administrator who holds every permission defined
 * by PermissionsEnum.
 */
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Contracts.v1.DataTypes;
namespace Valtatia.WasteManagementSystem
{
    public class WasteManagementSystemContext : DbContext
    {
        /// <summary>
        /// Stays empty unless the string constructor is used; OnConfiguring treats an empty or
        /// whitespace value as no connection string and reads user secrets instead.
        /// </summary>
        private readonly string _connectionString = string.Empty;
        public WasteManagementSystemContext() { }
        public WasteManagementSystemContext(string connectionString) { _connectionString = connectionString; }
        /// <summary>
        /// Options supplied through dependency injection normally have a provider set, so
        /// IsConfigured is true and OnConfiguring leaves them unchanged.
        /// </summary>
        public WasteManagementSystemContext(DbContextOptions<WasteManagementSystemContext> options) : base(options) { }
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (optionsBuilder.IsConfigured) { return; }
            if (string.IsNullOrWhiteSpace(_connectionString))
            {
                // Secrets for this assembly load first and those for the entry assembly second, so
                // a key present in both takes the entry assembly's value.
                IConfigurationRoot configuration = new ConfigurationBuilder()
                    .AddUserSecrets<WasteManagementSystemContext>()
                    .AddUserSecrets(Assembly.GetEntryAssembly()).Build();
                optionsBuilder.UseSqlServer(configuration["ConnectionStrings:DefaultConnection"]);
            }
            else { optionsBuilder.UseSqlServer(_connectionString); }
        }
        public DbSet<ApplicationUser> ApplicationUsers { get; set; }
        public DbSet<ApplicationUserPermission> ApplicationUserPermission { get; set; }
        public DbSet<Permission> Permission { get; set; }
        public DbSet<WasteBin> WasteBins { get; set; }
        public DbSet<Forklift> Forklifts { get; set; }
        public DbSet<Tenant> Tenants { get; set; }
        public DbSet<WasteType> WasteTypes { get; set; }
        public DbSet<WasteItem> WasteItems { get; set; }
        public DbSet<BinColour> BinColours { get; set; }
        public DbSet<DisposalEvent> DisposalEvents { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Case-insensitive, accent-sensitive default collation: comparisons and unique indexes
            // ignore case, so "Glass" and "glass" count as the same waste type name and the same
            // username.
            modelBuilder.UseCollation("SQL_Latin1_General_CP1_CI_AS");

            modelBuilder.Entity<ApplicationUser>().Property(x => x.Username).HasMaxLength(40);
            modelBuilder.Entity<ApplicationUser>().Property(x => x.HashedPassword).HasMaxLength(1024);
            // NoAction here and on the other relationships means the database refuses to delete a
            // parent row that still has dependants, instead of cascading; dependants must be
            // removed or reassigned first.
            modelBuilder.Entity<ApplicationUser>().HasMany(x => x.ApplicationUserPermissions).WithOne(x => x.ApplicationUser).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<ApplicationUser>().HasMany(x => x.ProcessedByWasteItems).WithOne(x => x.ProcessedBy).OnDelete(DeleteBehavior.NoAction);
            // Seeded administrator with key 1; the permission seed below refers to this key, so
            // the two must change together. The hash is of "password", a default that must be
            // changed after the first login.
            modelBuilder.Entity<ApplicationUser>().HasData(new ApplicationUser() { Id = 1, Username = "ValtatiaAdmin", HashedPassword = "AQAAUBATMYfnLDXACZ6lwnE4NeXsHTc/flnc9YbtksfMfL6DJyxVWhdBdtROzVykNZjurgZ3i4sU1d+oBM==", Active = true });
            modelBuilder.Entity<Permission>().Property(x => x.Label).IsRequired(true);
            modelBuilder.Entity<Permission>().HasMany(x => x.ApplicationUserPermissions).WithOne(x => x.Permission).OnDelete(DeleteBehavior.NoAction);
            // One row per enum member, with Id set to the member's number and Label to its name,
            // so adding or renaming a member changes the seed data and needs a new migration. Two
            // names sharing one number would produce a duplicate key.
            modelBuilder.Entity<Permission>().HasData(Enum.GetValues<PermissionsEnum>().Select(x => new Permission() { Id = (int)x, Label = x.ToString() }));
            // Links user 1 to every permission, so the seeded administrator also receives any
            // permission added to the enum once the migration is applied.
            modelBuilder.Entity<ApplicationUserPermission>().HasData(Enum.GetValues<PermissionsEnum>().Select(x => new ApplicationUserPermission() { ApplicationUserId = 1, PermissionId = (int)x }));

            modelBuilder.Entity<Forklift>().Property(x => x.Rfid).HasMaxLength(20);
            modelBuilder.Entity<Forklift>().Property(x => x.Registration).HasMaxLength(60);
            modelBuilder.Entity<Tenant>().HasMany(x => x.Forklifts).WithOne(x => x.Tenant).OnDelete(DeleteBehavior.NoAction);

            modelBuilder.Entity<Tenant>().Property(x => x.Name).IsRequired(true).HasMaxLength(255);
            modelBuilder.Entity<Tenant>().Property(x => x.ClientCode).HasMaxLength(60);
            modelBuilder.Entity<Tenant>().Property(x => x.LeaseCode).HasMaxLength(60);
            modelBuilder.Entity<Tenant>().Property(x => x.ShortName).IsRequired(true).HasMaxLength(30);
            // The database fills in true when an insert leaves this column out.
            modelBuilder.Entity<Tenant>().Property(x => x.Billable).IsRequired(true).HasDefaultValue(true);

            modelBuilder.Entity<WasteBin>().HasOne(x => x.Tenant).WithMany(x => x.WasteBins).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<WasteBin>().HasOne(x => x.BinColour).WithMany(x => x.WasteBins).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<WasteBin>().Property(x => x.Rfid).HasMaxLength(20).IsRequired(true);
            modelBuilder.Entity<WasteBin>().Property(x => x.ShortCode).HasMaxLength(50).IsRequired(true);

            modelBuilder.Entity<WasteType>().Property(x => x.Name).HasMaxLength(255).IsRequired(true);
            modelBuilder.Entity<WasteType>().HasIndex(x => x.Name).IsUnique(true);
            modelBuilder.Entity<WasteType>().Property(x => x.ByVolume).IsRequired(true).HasDefaultValue(true);
            // Precision 12 with scale 4 allows eight digits before the decimal point and four
            // after, up to 99999999.9999; weights and disposal charges below use the same range.
            modelBuilder.Entity<WasteType>().Property(x => x.StandardCharge).HasPrecision(12, 4).IsRequired(true);

            modelBuilder.Entity<WasteItem>().HasOne(x => x.WasteBin).WithMany(x => x.WasteItem).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<WasteItem>().Property(x => x.Comment).HasMaxLength(1000);
            modelBuilder.Entity<WasteItem>().Property(x => x.RecordedWeight).HasPrecision(12, 4);
            modelBuilder.Entity<WasteItem>().Property(x => x.ArrivalTime).IsRequired(true);
            modelBuilder.Entity<WasteItem>().HasOne(x => x.Tenant).WithMany(x => x.WasteItems).OnDelete(DeleteBehavior.NoAction);
            modelBuilder.Entity<WasteItem>(x =>
            {
                x.Property(y => y.DisposalCharge).HasPrecision(12, 4);
                // An item inserted without a load count is stored as one load.
                x.Property(y => y.NumberOfLoads).HasDefaultValue(1);
            });

            // BinColourValidator checks only that these three strings are not blank; the required
            // flag and the 255-character limit are enforced by the columns.
            modelBuilder.Entity<BinColour>().Property(x => x.Name).HasMaxLength(255).IsRequired(true);
            modelBuilder.Entity<BinColour>().Property(x => x.UIBackground).HasMaxLength(255).IsRequired(true);
            modelBuilder.Entity<BinColour>().Property(x => x.UIForeground).HasMaxLength(255).IsRequired(true);
        }
    }
}
