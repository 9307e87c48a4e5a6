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

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261102104311_Initial")]
    public partial class Initial : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): create every Abp* table (the helpers below for AbpOrganizationUnitRoles,
            // AbpTenantConnectionStrings and AbpUserLogins) and every App* table, column and index
            // no later migration names, in the shape later migrations expect.
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): drop every table Up creates, dependents first.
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
