/*
 * Adds the primary keys and cascade-delete foreign keys for three link tables in the initial
 * migration, through helpers that accept a table builder for any column type. Each constraints
 * method adds a two-column primary key and one or two foreign keys. Column and Columns use
 * reflection at run time to build the lambda expressions the builder needs to select columns by
 * property name. Each name must be a property of TColumns, because Expression.Property throws
 * otherwise.
 */
using System;
using System.Linq.Expressions;
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261102104311_Initial")]
    public partial class Initial : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "AbpClaimTypes",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpClaimTypes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpLinkUsers",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpLinkUsers", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpOrganizationUnits",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpOrganizationUnits", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpRoles",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpRoles", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpOrganizationUnitRoles",
                columns: table => new
                {
                    OrganizationUnitId = table.Column<Guid>(type: "uuid", nullable: false),
                    RoleId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: OrganizationUnitRolesConstraints);

            migrationBuilder.CreateTable(
                name: "AbpSecurityLogs",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpSecurityLogs", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpSessions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpSessions", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpTenants",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false),
                    ExtraProperties = table.Column<string>(type: "text", nullable: false),
                    ConcurrencyStamp = table.Column<string>(type: "character varying(40)", maxLength: 40, nullable: false),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true),
                    LastModificationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LastModifierId = table.Column<Guid>(type: "uuid", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    DeleterId = table.Column<Guid>(type: "uuid", nullable: true),
                    DeletionTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpTenants", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpTenantConnectionStrings",
                columns: table => new
                {
                    TenantId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false),
                    Value = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: false)
                },
                constraints: TenantConnectionStringsConstraints);

            migrationBuilder.CreateTable(
                name: "AbpUserDelegations",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpUserDelegations", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpUsers",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    UserName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: false),
                    NormalizedUserName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: false),
                    Email = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: false),
                    NormalizedEmail = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: false),
                    PasswordHash = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpUsers", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpUserLogins",
                columns: table => new
                {
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    LoginProvider = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false)
                },
                constraints: UserLoginsConstraints);

            migrationBuilder.CreateTable(
                name: "AbpPermissionGrants",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    Name = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    ProviderName = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false),
                    ProviderKey = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpPermissionGrants", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpPermissionGroups",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpPermissionGroups", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AbpPermissions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    GroupName = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    Name = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbpPermissions", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppAppLogEntries",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppAppLogEntries", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppFieldSecurityRules",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppFieldSecurityRules", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppFileDescriptors",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    MimeType = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    ContainerName = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false),
                    FileName = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    Blake3Hash = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    Source = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    EntityType = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: true),
                    EntityId = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppFileDescriptors", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppInvoiceOcrLogs",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppInvoiceOcrLogs", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppPublishingHouses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    Name = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    Description = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Sort = table.Column<int>(type: "integer", nullable: false),
                    Code = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false, defaultValue: ""),
                    SupplierCode = table.Column<string>(type: "text", nullable: true),
                    ExtraProperties = table.Column<string>(type: "text", nullable: false),
                    ConcurrencyStamp = table.Column<string>(type: "character varying(40)", maxLength: 40, nullable: false),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true),
                    LastModificationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LastModifierId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppPublishingHouses", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppSubjects",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    Title = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    Description = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Code = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false, defaultValue: ""),
                    Name = table.Column<string>(type: "text", nullable: true),
                    EmbeddingText = table.Column<string>(type: "character varying(8192)", maxLength: 8192, nullable: true),
                    EmbeddingModel = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    ExtraProperties = table.Column<string>(type: "text", nullable: false),
                    ConcurrencyStamp = table.Column<string>(type: "character varying(40)", maxLength: 40, nullable: false),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true),
                    LastModificationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LastModifierId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppSubjects", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppTextbooks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    Name = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    ShortName = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    Description = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Sort = table.Column<int>(type: "integer", nullable: false),
                    CoverId = table.Column<Guid>(type: "uuid", nullable: true),
                    Published = table.Column<bool>(type: "boolean", nullable: false),
                    ActualId = table.Column<int>(type: "integer", nullable: true),
                    StageId = table.Column<int>(type: "integer", nullable: false),
                    StandardYear = table.Column<int>(type: "integer", nullable: false),
                    SubjectId = table.Column<int>(type: "integer", nullable: false),
                    PublishingHouseId = table.Column<int>(type: "integer", nullable: false),
                    Code = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false, defaultValue: ""),
                    Isbn = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: true),
                    EmbeddingText = table.Column<string>(type: "character varying(8192)", maxLength: 8192, nullable: true),
                    EmbeddingModel = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    Summary = table.Column<string>(type: "character varying(4000)", maxLength: 4000, nullable: true),
                    SummaryModel = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    ExtraProperties = table.Column<string>(type: "text", nullable: false),
                    ConcurrencyStamp = table.Column<string>(type: "character varying(40)", maxLength: 40, nullable: false),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true),
                    LastModificationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LastModifierId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppTextbooks", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AppTextbooks_AppPublishingHouses_PublishingHouseId",
                        column: x => x.PublishingHouseId,
                        principalTable: "AppPublishingHouses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AppTextbooks_AppSubjects_SubjectId",
                        column: x => x.SubjectId,
                        principalTable: "AppSubjects",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "AppVolumes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    Name = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    ShortName = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    Description = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Sort = table.Column<int>(type: "integer", nullable: false),
                    CoverId = table.Column<Guid>(type: "uuid", nullable: true),
                    Published = table.Column<bool>(type: "boolean", nullable: false),
                    ActualId = table.Column<int>(type: "integer", nullable: true),
                    GradeNo = table.Column<int>(type: "integer", nullable: false),
                    TermNo = table.Column<int>(type: "integer", nullable: false),
                    TextbookId = table.Column<int>(type: "integer", nullable: false),
                    SubjectId = table.Column<int>(type: "integer", nullable: true),
                    VolumeNo = table.Column<int>(type: "integer", nullable: true),
                    Code = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false, defaultValue: ""),
                    EmbeddingText = table.Column<string>(type: "character varying(8192)", maxLength: 8192, nullable: true),
                    EmbeddingModel = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    ExtraProperties = table.Column<string>(type: "text", nullable: false),
                    ConcurrencyStamp = table.Column<string>(type: "character varying(40)", maxLength: 40, nullable: false),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true),
                    LastModificationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LastModifierId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppVolumes", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AppVolumes_AppSubjects_SubjectId",
                        column: x => x.SubjectId,
                        principalTable: "AppSubjects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    table.ForeignKey(
                        name: "FK_AppVolumes_AppTextbooks_TextbookId",
                        column: x => x.TextbookId,
                        principalTable: "AppTextbooks",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "AppUnits",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    Name = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    ShortName = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    Title = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    Description = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Sort = table.Column<int>(type: "integer", nullable: false),
                    CoverId = table.Column<Guid>(type: "uuid", nullable: true),
                    Published = table.Column<bool>(type: "boolean", nullable: false),
                    ActualId = table.Column<int>(type: "integer", nullable: true),
                    VolumeId = table.Column<int>(type: "integer", nullable: false),
                    TextbookId = table.Column<int>(type: "integer", nullable: false),
                    SubjectId = table.Column<int>(type: "integer", nullable: false),
                    UnitNo = table.Column<int>(type: "integer", nullable: true),
                    Code = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false, defaultValue: ""),
                    EmbeddingText = table.Column<string>(type: "character varying(8192)", maxLength: 8192, nullable: true),
                    EmbeddingModel = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    ExtraProperties = table.Column<string>(type: "text", nullable: false),
                    ConcurrencyStamp = table.Column<string>(type: "character varying(40)", maxLength: 40, nullable: false),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true),
                    LastModificationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LastModifierId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppUnits", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AppUnits_AppSubjects_SubjectId",
                        column: x => x.SubjectId,
                        principalTable: "AppSubjects",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AppUnits_AppTextbooks_TextbookId",
                        column: x => x.TextbookId,
                        principalTable: "AppTextbooks",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AppUnits_AppVolumes_VolumeId",
                        column: x => x.VolumeId,
                        principalTable: "AppVolumes",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "AppReportSubscriptions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    IsEnabled = table.Column<bool>(type: "boolean", nullable: false),
                    NextRunTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppReportSubscriptions", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppSysDictTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    ParentId = table.Column<int>(type: "integer", nullable: true),
                    dictName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    dictType = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    status = table.Column<string>(type: "character varying(1)", maxLength: 1, nullable: false),
                    type = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: false),
                    remark = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: false),
                    customSql = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: false),
                    Code = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppSysDictTypes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppSysDictData",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    ParentId = table.Column<int>(type: "integer", nullable: true),
                    dictSort = table.Column<int>(type: "integer", nullable: false),
                    dictLabel = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    dictValue = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    dictType = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    cssClass = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    listClass = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    isDefault = table.Column<string>(type: "character varying(1)", maxLength: 1, nullable: false),
                    status = table.Column<string>(type: "character varying(1)", maxLength: 1, nullable: false),
                    remark = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: false),
                    langKey = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    SysDictTypeId = table.Column<int>(type: "integer", nullable: false),
                    DictTypeCode = table.Column<int>(type: "integer", nullable: true),
                    Sort = table.Column<int>(type: "integer", nullable: false),
                    Info = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppSysDictData", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AppSysDictData_AppSysDictTypes_DictTypeCode",
                        column: x => x.DictTypeCode,
                        principalTable: "AppSysDictTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AppSysDictData_AppSysDictTypes_SysDictTypeId",
                        column: x => x.SysDictTypeId,
                        principalTable: "AppSysDictTypes",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "AppTenantTextbookGrants",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    TextbookId = table.Column<int>(type: "integer", nullable: false),
                    AdoptionTextbookId = table.Column<int>(type: "integer", nullable: true),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true),
                    LastModificationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LastModifierId = table.Column<Guid>(type: "uuid", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    DeleterId = table.Column<Guid>(type: "uuid", nullable: true),
                    DeletionTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppTenantTextbookGrants", x => x.Id);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AbpOrganizationUnitRoles_RoleId",
                table: "AbpOrganizationUnitRoles",
                column: "RoleId");

            migrationBuilder.CreateIndex(
                name: "IX_AppPublishingHouses_Sort",
                table: "AppPublishingHouses",
                column: "Sort");

            migrationBuilder.CreateIndex(
                name: "IX_AppPublishingHouses_TenantId_Code",
                table: "AppPublishingHouses",
                columns: new[] { "TenantId", "Code" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppPublishingHouses_TenantId_Name",
                table: "AppPublishingHouses",
                columns: new[] { "TenantId", "Name" });

            migrationBuilder.CreateIndex(
                name: "IX_AppPublishingHouses_TenantId_SupplierCode",
                table: "AppPublishingHouses",
                columns: new[] { "TenantId", "SupplierCode" });

            migrationBuilder.CreateIndex(
                name: "IX_AppSubjects_TenantId_Code",
                table: "AppSubjects",
                columns: new[] { "TenantId", "Code" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppSubjects_TenantId_Name",
                table: "AppSubjects",
                columns: new[] { "TenantId", "Name" });

            migrationBuilder.CreateIndex(
                name: "IX_AppTextbooks_PublishingHouseId",
                table: "AppTextbooks",
                column: "PublishingHouseId");

            migrationBuilder.CreateIndex(
                name: "IX_AppTextbooks_SubjectId",
                table: "AppTextbooks",
                column: "SubjectId");

            migrationBuilder.CreateIndex(
                name: "IX_AppTextbooks_TenantId_Code",
                table: "AppTextbooks",
                columns: new[] { "TenantId", "Code" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppTextbooks_TenantId_Isbn",
                table: "AppTextbooks",
                columns: new[] { "TenantId", "Isbn" });

            migrationBuilder.CreateIndex(
                name: "IX_AppTextbooks_TenantId_Name",
                table: "AppTextbooks",
                columns: new[] { "TenantId", "Name" });

            migrationBuilder.CreateIndex(
                name: "IX_AppTextbooks_TenantId_PublishingHouseId",
                table: "AppTextbooks",
                columns: new[] { "TenantId", "PublishingHouseId" });

            migrationBuilder.CreateIndex(
                name: "IX_AppTextbooks_TenantId_SubjectId",
                table: "AppTextbooks",
                columns: new[] { "TenantId", "SubjectId" });

            migrationBuilder.CreateIndex(
                name: "IX_AppVolumes_SubjectId",
                table: "AppVolumes",
                column: "SubjectId");

            migrationBuilder.CreateIndex(
                name: "IX_AppVolumes_TenantId_Name",
                table: "AppVolumes",
                columns: new[] { "TenantId", "Name" });

            migrationBuilder.CreateIndex(
                name: "IX_AppVolumes_TenantId_TextbookId_VolumeNo",
                table: "AppVolumes",
                columns: new[] { "TenantId", "TextbookId", "VolumeNo" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppVolumes_TextbookId",
                table: "AppVolumes",
                column: "TextbookId");

            migrationBuilder.CreateIndex(
                name: "IX_AppUnits_SubjectId",
                table: "AppUnits",
                column: "SubjectId");

            migrationBuilder.CreateIndex(
                name: "IX_AppUnits_TenantId_Name",
                table: "AppUnits",
                columns: new[] { "TenantId", "Name" });

            migrationBuilder.CreateIndex(
                name: "IX_AppUnits_TenantId_TextbookId_UnitNo",
                table: "AppUnits",
                columns: new[] { "TenantId", "TextbookId", "UnitNo" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppUnits_TextbookId",
                table: "AppUnits",
                column: "TextbookId");

            migrationBuilder.CreateIndex(
                name: "IX_AppUnits_VolumeId",
                table: "AppUnits",
                column: "VolumeId");

            migrationBuilder.CreateIndex(
                name: "IX_AppSysDictTypes_dictType",
                table: "AppSysDictTypes",
                column: "dictType");

            migrationBuilder.CreateIndex(
                name: "IX_AppSysDictTypes_TenantId_Code",
                table: "AppSysDictTypes",
                columns: new[] { "TenantId", "Code" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppSysDictTypes_TenantId_Type",
                table: "AppSysDictTypes",
                columns: new[] { "TenantId", "Type" });

            migrationBuilder.CreateIndex(
                name: "IX_AppSysDictData_dictType_dictSort",
                table: "AppSysDictData",
                columns: new[] { "dictType", "dictSort" });

            migrationBuilder.CreateIndex(
                name: "IX_AppSysDictData_DictTypeCode",
                table: "AppSysDictData",
                column: "DictTypeCode");

            migrationBuilder.CreateIndex(
                name: "IX_AppSysDictData_SysDictTypeId",
                table: "AppSysDictData",
                column: "SysDictTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_AppSysDictData_TenantId_DictTypeCode_Sort",
                table: "AppSysDictData",
                columns: new[] { "TenantId", "DictTypeCode", "Sort" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantTextbookGrants_TenantId_AdoptionTextbookId",
                table: "AppTenantTextbookGrants",
                columns: new[] { "TenantId", "AdoptionTextbookId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantTextbookGrants_TenantId_TextbookId",
                table: "AppTenantTextbookGrants",
                columns: new[] { "TenantId", "TextbookId" },
                unique: true,
                filter: "\"IsDeleted\" = false");

            migrationBuilder.CreateIndex(
                name: "IX_AbpPermissionGroups_Name",
                table: "AbpPermissionGroups",
                column: "Name",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppReportSubscriptions_IsEnabled_NextRunTime",
                table: "AppReportSubscriptions",
                columns: new[] { "IsEnabled", "NextRunTime" });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppTenantTextbookGrants");

            migrationBuilder.DropTable(
                name: "AppSysDictData");

            migrationBuilder.DropTable(
                name: "AppSysDictTypes");

            migrationBuilder.DropTable(
                name: "AppReportSubscriptions");

            migrationBuilder.DropTable(
                name: "AppUnits");

            migrationBuilder.DropTable(
                name: "AppVolumes");

            migrationBuilder.DropTable(
                name: "AppTextbooks");

            migrationBuilder.DropTable(
                name: "AppSubjects");

            migrationBuilder.DropTable(
                name: "AppPublishingHouses");

            migrationBuilder.DropTable(
                name: "AppInvoiceOcrLogs");

            migrationBuilder.DropTable(
                name: "AppFileDescriptors");

            migrationBuilder.DropTable(
                name: "AppFieldSecurityRules");

            migrationBuilder.DropTable(
                name: "AppAppLogEntries");

            migrationBuilder.DropTable(
                name: "AbpPermissions");

            migrationBuilder.DropTable(
                name: "AbpPermissionGroups");

            migrationBuilder.DropTable(
                name: "AbpPermissionGrants");

            migrationBuilder.DropTable(
                name: "AbpUserLogins");

            migrationBuilder.DropTable(
                name: "AbpUsers");

            migrationBuilder.DropTable(
                name: "AbpUserDelegations");

            migrationBuilder.DropTable(
                name: "AbpTenantConnectionStrings");

            migrationBuilder.DropTable(
                name: "AbpTenants");

            migrationBuilder.DropTable(
                name: "AbpSessions");

            migrationBuilder.DropTable(
                name: "AbpSecurityLogs");

            migrationBuilder.DropTable(
                name: "AbpOrganizationUnitRoles");

            migrationBuilder.DropTable(
                name: "AbpRoles");

            migrationBuilder.DropTable(
                name: "AbpOrganizationUnits");

            migrationBuilder.DropTable(
                name: "AbpLinkUsers");

            migrationBuilder.DropTable(
                name: "AbpClaimTypes");
        }

        /// <summary>
        /// Adds a composite key over both link columns and two foreign keys. Deleting either the
        /// organization unit or the role removes the link row.
        /// </summary>
        private static void OrganizationUnitRolesConstraints<TColumns>(CreateTableBuilder<TColumns> table)
        {
            // The key (OrganizationUnitId, RoleId) lets each unit-role pair appear only once.
            table.PrimaryKey(
                name: "PK_AbpOrganizationUnitRoles",
                columns: Columns<TColumns>("OrganizationUnitId", "RoleId"));
            table.ForeignKey(
                name: "FK_AbpOrganizationUnitRoles_AbpOrganizationUnits_OrganizationU~",
                column: Column<TColumns>("OrganizationUnitId"),
                principalTable: "AbpOrganizationUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
            table.ForeignKey(
                name: "FK_AbpOrganizationUnitRoles_AbpRoles_RoleId",
                column: Column<TColumns>("RoleId"),
                principalTable: "AbpRoles",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        private static void TenantConnectionStringsConstraints<TColumns>(CreateTableBuilder<TColumns> table)
        {
            // The key (TenantId, Name) allows one connection string of each name per tenant.
            table.PrimaryKey(
                name: "PK_AbpTenantConnectionStrings",
                columns: Columns<TColumns>("TenantId", "Name"));
            table.ForeignKey(
                name: "FK_AbpTenantConnectionStrings_AbpTenants_TenantId",
                column: Column<TColumns>("TenantId"),
                principalTable: "AbpTenants",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        private static void UserLoginsConstraints<TColumns>(CreateTableBuilder<TColumns> table)
        {
            // The key (UserId, LoginProvider) allows one login row per user and provider.
            table.PrimaryKey(
                name: "PK_AbpUserLogins",
                columns: Columns<TColumns>("UserId", "LoginProvider"));
            table.ForeignKey(
                name: "FK_AbpUserLogins_AbpUsers_UserId",
                column: Column<TColumns>("UserId"),
                principalTable: "AbpUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Builds x =&gt; x.property for the builder's single-column parameters.
        /// </summary>
        private static Expression<Func<TColumns, object>> Column<TColumns>(string property)
        {
            var x = Expression.Parameter(typeof(TColumns), "x");
            return Expression.Lambda<Func<TColumns, object>>(Expression.Property(x, property), x);
        }

        private static Expression<Func<TColumns, object>> Columns<TColumns>(string first, string second)
        {
            var x = Expression.Parameter(typeof(TColumns), "x");
            var left = Expression.Property(x, first);
            var right = Expression.Property(x, second);
            // Closes Tuple<,> over the two property types, so two Guid columns give Tuple<Guid,
            // Guid>. It then looks up the constructor that takes both values.
            var pairType = typeof(Tuple<,>).MakeGenericType(left.Type, right.Type);
            var constructor = pairType.GetConstructor(new[] { left.Type, right.Type });
            // The result is x => new Tuple(x.first, x.second), and its constructor arguments give
            // the key columns in order.
            return Expression.Lambda<Func<TColumns, object>>(Expression.New(constructor, left, right), x);
        }
    }
}
