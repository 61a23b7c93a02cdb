/*
 * Moves the WasteItems table from a stored per-item surcharge to a count of loads. Up drops the
 * nullable decimal AppliedSurcharge column and adds a nullable int NumberOfLoads column with a
 * database default of 1. Down reverses both steps in the opposite order. BuildTargetModel emits no
 * schema change. It only describes the whole entity model as it stands after Up: tables, column
 * types, keys, indexes, foreign keys and seed rows. EF Core uses that description when it compares
 * against the model while creating the next migration.
 */
using System;
using Microsoft.EntityFrameworkCore;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Valtatia.WasteManagementSystem.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(WasteManagementSystemContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20260316081506_RemovingSurchargeFieldAddingLoads")]
    public class RemovingSurchargeFieldAddingLoads : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored surcharge value. Down re-creates the
            // column but has no way to bring those values back.
            migrationBuilder.DropColumn(
                name: "AppliedSurcharge",
                table: "WasteItems");

            // Nullable with a default of 1, so an INSERT that omits the column stores 1, while the
            // column can still hold NULL. The target model marks this property ValueGeneratedOnAdd
            // with the same default. EF Core therefore leaves it out of an INSERT whenever the
            // entity's value is null, and the database supplies 1.
            migrationBuilder.AddColumn<int>(
                name: "NumberOfLoads",
                table: "WasteItems",
                type: "int",
                nullable: true,
                defaultValue: 1);
        }

        /// <inheritdoc />
        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Reverting removes NumberOfLoads, together with every load count recorded after Up
            // ran.
            migrationBuilder.DropColumn(
                name: "NumberOfLoads",
                table: "WasteItems");

            // Re-added with the same decimal(12,4) shape as nullable and with no default value, so
            // every existing row comes back with NULL in AppliedSurcharge.
            migrationBuilder.AddColumn<decimal>(
                name: "AppliedSurcharge",
                table: "WasteItems",
                type: "decimal(12,4)",
                precision: 12,
                scale: 4,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            // Sets a case-insensitive, accent-sensitive database collation, so text comparisons
            // treat 'Glass' and 'glass' as equal. This includes the unique index on
            // WasteTypes.Name. The 128 annotation is SQL Server's identifier length limit, which
            // EF Core uses when it shortens long key and index names.
            Microsoft.EntityFrameworkCore.RelationalModelBuilderExtensions.UseCollation(modelBuilder, "SQL_Latin1_General_CP1_CI_AS")
                .HasAnnotation("ProductVersion", "10.0.3")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Identity columns start at 1 and step by 1 by default. The first row inserted into a
            // table gets Id 1, the next gets 2, and so on.
            Microsoft.EntityFrameworkCore.SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder, 1L, 1);

            // Accounts table: Username up to 40 characters and HashedPassword up to 1024
            // characters, both NOT NULL, so an insert missing either fails.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.ApplicationUser", b =>
                {
                    // Because Id is ValueGeneratedOnAdd, EF Core leaves it out of inserts and
                    // reads back the value SQL Server assigns.
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id")
                        .ValueGeneratedOnAdd(), "int");

                    Microsoft.EntityFrameworkCore.SqlServerPropertyBuilderExtensions.UseIdentityColumn<int>(b.Property<int>("Id"), 1L, 1);

                    // Non-nullable bit with no database default. EF Core always sends the value,
                    // so an Active that was never set is stored as false.
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("Active"), "bit");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("HashedPassword")
                        .IsRequired()
                        .HasMaxLength(1024), "nvarchar(1024)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Username")
                        .IsRequired()
                        .HasMaxLength(40), "nvarchar(40)");

                    b.HasKey("Id");

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "ApplicationUsers");

                    // Seed row with an explicit Id of 1. EF Core writes seed rows into identity
                    // columns with IDENTITY_INSERT switched on. It diffs this data against the
                    // next model to emit insert, update or delete statements. The user-permission
                    // seed rows refer to Id 1, so changing it here breaks them.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            Active = true,
                            HashedPassword = "HASHED_PASSWORD_PLACEHOLDER",
                            Username = "ValtatiaAdmin"
                        });
                });

            // Join entity linking users to permissions. The composite key makes each (user,
            // permission) pair unique, so inserting or seeding the same pair twice fails.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.ApplicationUserPermission", b =>
                {
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("ApplicationUserId"), "int");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("PermissionId"), "int");

                    b.HasKey("ApplicationUserId", "PermissionId");

                    // The composite key's index starts with ApplicationUserId. Finding the users
                    // that hold a given PermissionId therefore needs this separate index.
                    b.HasIndex("PermissionId");

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "ApplicationUserPermission");

                    // Grants user 1 all eight seeded permissions, Ids 1 to 8. Both foreign keys
                    // are required, so each pair must match a seeded ApplicationUser row and a
                    // seeded Permission row.
                    b.HasData(
                        new
                        {
                            ApplicationUserId = 1,
                            PermissionId = 1
                        },
                        new
                        {
                            ApplicationUserId = 1,
                            PermissionId = 2
                        },
                        new
                        {
                            ApplicationUserId = 1,
                            PermissionId = 3
                        },
                        new
                        {
                            ApplicationUserId = 1,
                            PermissionId = 4
                        },
                        new
                        {
                            ApplicationUserId = 1,
                            PermissionId = 5
                        },
                        new
                        {
                            ApplicationUserId = 1,
                            PermissionId = 6
                        },
                        new
                        {
                            ApplicationUserId = 1,
                            PermissionId = 7
                        },
                        new
                        {
                            ApplicationUserId = 1,
                            PermissionId = 8
                        });
                });

            // Colour records with a Name and two display strings, UIBackground and UIForeground.
            // All three are required and hold up to 255 characters. Bins point here through an
            // optional BinColourId.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.BinColour", b =>
                {
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id")
                        .ValueGeneratedOnAdd(), "int");

                    Microsoft.EntityFrameworkCore.SqlServerPropertyBuilderExtensions.UseIdentityColumn<int>(b.Property<int>("Id"), 1L, 1);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("Active"), "bit");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255), "nvarchar(255)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("UIBackground")
                        .IsRequired()
                        .HasMaxLength(255), "nvarchar(255)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("UIForeground")
                        .IsRequired()
                        .HasMaxLength(255), "nvarchar(255)");

                    b.HasKey("Id");

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "BinColours");
                });

            // StartedDateTime and TenantId are required. FinalisedById, FinalisedDateTime and
            // StartedById may be NULL, so a row can exist before any finalisation is recorded.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.DisposalEvent", b =>
                {
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id")
                        .ValueGeneratedOnAdd(), "int");

                    Microsoft.EntityFrameworkCore.SqlServerPropertyBuilderExtensions.UseIdentityColumn<int>(b.Property<int>("Id"), 1L, 1);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("Active"), "bit");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("FinalisedById"), "int");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTimeOffset?>(b.Property<DateTimeOffset?>("FinalisedDateTime"), "datetimeoffset");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("StartedById"), "int");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTimeOffset>(b.Property<DateTimeOffset>("StartedDateTime"), "datetimeoffset");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("TenantId"), "int");

                    b.HasKey("Id");

                    // One index per foreign key column. Lookups by user or tenant, and the
                    // database's NoAction checks when a user or tenant row is deleted, can use
                    // these instead of scanning the table.
                    b.HasIndex("FinalisedById");

                    b.HasIndex("StartedById");

                    b.HasIndex("TenantId");

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "DisposalEvents");
                });

            // Registration (up to 60 characters) and Rfid (up to 20 characters) have no
            // IsRequired, so both columns accept NULL. TenantId is a non-nullable int, so every
            // forklift belongs to a tenant.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.Forklift", b =>
                {
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id")
                        .ValueGeneratedOnAdd(), "int");

                    Microsoft.EntityFrameworkCore.SqlServerPropertyBuilderExtensions.UseIdentityColumn<int>(b.Property<int>("Id"), 1L, 1);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("Active"), "bit");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Registration")
                        .HasMaxLength(60), "nvarchar(60)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Rfid")
                        .HasMaxLength(20), "nvarchar(20)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("TenantId"), "int");

                    b.HasKey("Id");

                    b.HasIndex("TenantId");

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "Forklifts");
                });

            // Label has no maximum length, so it maps to nvarchar(max). SQL Server cannot use an
            // nvarchar(max) column as an index key.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.Permission", b =>
                {
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id")
                        .ValueGeneratedOnAdd(), "int");

                    Microsoft.EntityFrameworkCore.SqlServerPropertyBuilderExtensions.UseIdentityColumn<int>(b.Property<int>("Id"), 1L, 1);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Label")
                        .IsRequired(), "nvarchar(max)");

                    b.HasKey("Id");

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "Permission");

                    // The eight permissions use fixed Ids 1 to 8, and the
                    // ApplicationUserPermission seed rows reference them by number. Renumbering
                    // one here without updating those rows breaks their foreign keys.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            Label = "CanAdministerUsers"
                        },
                        new
                        {
                            Id = 2,
                            Label = "CanAdministerWasteTypes"
                        },
                        new
                        {
                            Id = 3,
                            Label = "CanAdministerBinColours"
                        },
                        new
                        {
                            Id = 4,
                            Label = "CanAdministerWasteBins"
                        },
                        new
                        {
                            Id = 5,
                            Label = "CanAdministerTenants"
                        },
                        new
                        {
                            Id = 6,
                            Label = "CanAdministerForklifts"
                        },
                        new
                        {
                            Id = 7,
                            Label = "CanRunReports"
                        },
                        new
                        {
                            Id = 8,
                            Label = "CanOperateForklift"
                        });
                });

            // Name (up to 255 characters) and ShortName (up to 30 characters) are required.
            // AccountNumber and LeaseNumber are optional, each up to 60 characters.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.Tenant", b =>
                {
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id")
                        .ValueGeneratedOnAdd(), "int");

                    Microsoft.EntityFrameworkCore.SqlServerPropertyBuilderExtensions.UseIdentityColumn<int>(b.Property<int>("Id"), 1L, 1);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("AccountNumber")
                        .HasMaxLength(60), "nvarchar(60)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("Active"), "bit");

                    // Billable carries a database default of true and is marked
                    // ValueGeneratedOnAdd. An INSERT that leaves the column out stores true.
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("Billable")
                        .ValueGeneratedOnAdd(), "bit")
                        .HasDefaultValue(true);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("LeaseNumber")
                        .HasMaxLength(60), "nvarchar(60)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255), "nvarchar(255)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ShortName")
                        .IsRequired()
                        .HasMaxLength(30), "nvarchar(30)");

                    b.HasKey("Id");

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "Tenants");
                });

            // TenantId and BinColourId are both nullable, so a bin can exist with no tenant or
            // colour. Rfid (up to 20 characters) and ShortCode (up to 50 characters) are required.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.WasteBin", b =>
                {
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id")
                        .ValueGeneratedOnAdd(), "int");

                    Microsoft.EntityFrameworkCore.SqlServerPropertyBuilderExtensions.UseIdentityColumn<int>(b.Property<int>("Id"), 1L, 1);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("Active"), "bit");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("BinColourId"), "int");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTimeOffset?>(b.Property<DateTimeOffset?>("DateIssued"), "datetimeoffset");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Rfid")
                        .IsRequired()
                        .HasMaxLength(20), "nvarchar(20)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("ShortCode")
                        .IsRequired()
                        .HasMaxLength(50), "nvarchar(50)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("TenantId"), "int");

                    b.HasKey("Id");

                    b.HasIndex("BinColourId");

                    b.HasIndex("TenantId");

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "WasteBins");
                });

            // Every item must belong to a DisposalEvent, since DisposalEventId is non-nullable.
            // Bin, type, processing user, weight, charge and counts are all nullable.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.WasteItem", b =>
                {
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id")
                        .ValueGeneratedOnAdd(), "int");

                    Microsoft.EntityFrameworkCore.SqlServerPropertyBuilderExtensions.UseIdentityColumn<int>(b.Property<int>("Id"), 1L, 1);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("Active"), "bit");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Comment")
                        .HasMaxLength(1000), "nvarchar(1000)");

                    // Precision 12 with scale 4 leaves 8 digits before the decimal point. The
                    // largest storable value is 99999999.9999, and anything larger fails with an
                    // overflow when saved.
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal?>(b.Property<decimal?>("DisposalCharge")
                        .HasPrecision(12, 4), "decimal(12,4)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("DisposalEventId"), "int");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("ItemCount"), "int");

                    // Matches the column that Up adds, so the next model diff sees no change for
                    // NumberOfLoads.
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("NumberOfLoads")
                        .ValueGeneratedOnAdd(), "int")
                        .HasDefaultValue(1);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("ProcessedById"), "int");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTimeOffset?>(b.Property<DateTimeOffset?>("ProcessedTime"), "datetimeoffset");

                    // Same decimal(12,4) range as DisposalCharge: up to 8 whole digits and 4
                    // decimal places.
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal?>(b.Property<decimal?>("RecordedWeight")
                        .HasPrecision(12, 4), "decimal(12,4)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("WasteBinId"), "int");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(b.Property<int?>("WasteTypeId"), "int");

                    b.HasKey("Id");

                    // Each of the four foreign key columns gets its own index, for the same reason
                    // as the DisposalEvents indexes.
                    b.HasIndex("DisposalEventId");

                    b.HasIndex("ProcessedById");

                    b.HasIndex("WasteBinId");

                    b.HasIndex("WasteTypeId");

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "WasteItems");
                });

            // ByVolume has a database default of true, applied when an INSERT leaves the column
            // out. StandardCharge and StandardSurcharge are non-nullable decimal(12,4).
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.WasteType", b =>
                {
                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(b.Property<int>("Id")
                        .ValueGeneratedOnAdd(), "int");

                    Microsoft.EntityFrameworkCore.SqlServerPropertyBuilderExtensions.UseIdentityColumn<int>(b.Property<int>("Id"), 1L, 1);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("Active"), "bit");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(b.Property<bool>("ByVolume")
                        .ValueGeneratedOnAdd(), "bit")
                        .HasDefaultValue(true);

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255), "nvarchar(255)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(b.Property<decimal>("StandardCharge")
                        .HasPrecision(12, 4), "decimal(12,4)");

                    Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(b.Property<decimal>("StandardSurcharge")
                        .HasPrecision(12, 4), "decimal(12,4)");

                    b.HasKey("Id");

                    // Unique under the case-insensitive collation, so two waste types whose names
                    // differ only in letter case are rejected.
                    b.HasIndex("Name")
                        .IsUnique();

                    Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, "WasteTypes");
                });

            // Relationships are declared in a second pass over the entities, after the properties
            // of every entity have been described above.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.ApplicationUserPermission", b =>
                {
                    // Required, with NoAction on delete. Deleting a user or permission that still
                    // has link rows fails in the database instead of removing those links.
                    b.HasOne("Valtatia.WasteManagementSystem.Domain.ApplicationUser", "ApplicationUser")
                        .WithMany("ApplicationUserPermissions")
                        .HasForeignKey("ApplicationUserId")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction)
                        .IsRequired();

                    b.HasOne("Valtatia.WasteManagementSystem.Domain.Permission", "Permission")
                        .WithMany("ApplicationUserPermissions")
                        .HasForeignKey("PermissionId")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction)
                        .IsRequired();

                    b.Navigation("ApplicationUser");

                    b.Navigation("Permission");
                });

            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.DisposalEvent", b =>
                {
                    // Both user references are optional and use NoAction. SQL Server accepts two
                    // foreign keys from this table to ApplicationUsers this way, whereas two
                    // cascading paths to the same table would be rejected.
                    b.HasOne("Valtatia.WasteManagementSystem.Domain.ApplicationUser", "FinalisedBy")
                        .WithMany("FinalisedByDisposalEvents")
                        .HasForeignKey("FinalisedById")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction);

                    b.HasOne("Valtatia.WasteManagementSystem.Domain.ApplicationUser", "StartedBy")
                        .WithMany("StartedByDisposalEvents")
                        .HasForeignKey("StartedById")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction);

                    // Required link to Tenants. A tenant with disposal events cannot be deleted
                    // while those rows remain.
                    b.HasOne("Valtatia.WasteManagementSystem.Domain.Tenant", "Tenant")
                        .WithMany("DisposalEvents")
                        .HasForeignKey("TenantId")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction)
                        .IsRequired();

                    b.Navigation("FinalisedBy");

                    b.Navigation("StartedBy");

                    b.Navigation("Tenant");
                });

            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.Forklift", b =>
                {
                    // Required tenant link with NoAction, so deleting a tenant that still has
                    // forklifts fails.
                    b.HasOne("Valtatia.WasteManagementSystem.Domain.Tenant", "Tenant")
                        .WithMany("Forklifts")
                        .HasForeignKey("TenantId")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction)
                        .IsRequired();

                    b.Navigation("Tenant");
                });

            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.WasteBin", b =>
                {
                    // Both links are optional and use NoAction. Deleting a colour or tenant still
                    // referenced by a bin fails rather than clearing BinColourId or TenantId.
                    b.HasOne("Valtatia.WasteManagementSystem.Domain.BinColour", "BinColour")
                        .WithMany("WasteBins")
                        .HasForeignKey("BinColourId")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction);

                    b.HasOne("Valtatia.WasteManagementSystem.Domain.Tenant", "Tenant")
                        .WithMany("WasteBins")
                        .HasForeignKey("TenantId")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction);

                    b.Navigation("BinColour");

                    b.Navigation("Tenant");
                });

            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.WasteItem", b =>
                {
                    // Required link to DisposalEvents. An event that still has items cannot be
                    // deleted.
                    b.HasOne("Valtatia.WasteManagementSystem.Domain.DisposalEvent", "DisposalEvent")
                        .WithMany("WasteItems")
                        .HasForeignKey("DisposalEventId")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction)
                        .IsRequired();

                    b.HasOne("Valtatia.WasteManagementSystem.Domain.ApplicationUser", "ProcessedBy")
                        .WithMany("ProcessedByWasteItems")
                        .HasForeignKey("ProcessedById")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction);

                    // The inverse collection on WasteBin is named WasteItem, and it must keep that
                    // name to match the navigation declared further down.
                    b.HasOne("Valtatia.WasteManagementSystem.Domain.WasteBin", "WasteBin")
                        .WithMany("WasteItem")
                        .HasForeignKey("WasteBinId")
                        .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction);

                    // No inverse navigation on WasteType and no OnDelete call, so EF Core's
                    // convention for an optional relationship governs what happens when a waste
                    // type is deleted.
                    b.HasOne("Valtatia.WasteManagementSystem.Domain.WasteType", "WasteType")
                        .WithMany()
                        .HasForeignKey("WasteTypeId");

                    b.Navigation("DisposalEvent");

                    b.Navigation("ProcessedBy");

                    b.Navigation("WasteBin");

                    b.Navigation("WasteType");
                });

            // Inverse collection navigations on the principal side. Each name must match a
            // WithMany argument in the relationship blocks above.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.ApplicationUser", b =>
                {
                    b.Navigation("ApplicationUserPermissions");

                    b.Navigation("FinalisedByDisposalEvents");

                    b.Navigation("ProcessedByWasteItems");

                    b.Navigation("StartedByDisposalEvents");
                });

            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.BinColour", b =>
                {
                    b.Navigation("WasteBins");
                });

            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.DisposalEvent", b =>
                {
                    b.Navigation("WasteItems");
                });

            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.Permission", b =>
                {
                    b.Navigation("ApplicationUserPermissions");
                });

            // Tenant's three collections correspond to the required DisposalEvents and Forklifts
            // links and to the optional WasteBins link.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.Tenant", b =>
                {
                    b.Navigation("DisposalEvents");

                    b.Navigation("Forklifts");

                    b.Navigation("WasteBins");
                });

            // Closes the model with the WasteBin side of the WasteItem relationship. The target
            // model then lists every navigation that appears in a relationship block.
            modelBuilder.Entity("Valtatia.WasteManagementSystem.Domain.WasteBin", b =>
                {
                    b.Navigation("WasteItem");
                });
        }
    }
}
#pragma warning restore CA1814
