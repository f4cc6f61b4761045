/*
 * Maps the registration database for Entity Framework: one context with a set per table plus the
 * list view, and entity classes whose properties mirror the columns. The context never creates or
 * changes the schema, so every class and property name must match an existing table and column. No
 * class has navigation properties. Products point to brands, and notes and files to registrations,
 * only through plain id columns, so related data is joined in queries or read from the view.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace TechSite.Models
{
    /// <summary>
    /// The registration database: brands, products, registrations with their notes and files,
    /// the log and the registrations list view. Tables are named as the classes.
    /// </summary>
    public class registrationEntities : DbContext
    {
        static registrationEntities()
        {
            // The schema ships as SQL (App_Data/schema.sql); nothing is created here.
            Database.SetInitializer<registrationEntities>(null);
        }

        /// <summary>
        /// The name= form makes EF require a registrationEntities connection string in config and
        /// throw if it is missing, rather than falling back to a database named by convention.
        /// </summary>
        public registrationEntities() : base("name=registrationEntities")
        {
        }

        public DbSet<Brands> Brands { get; set; }
        public DbSet<Products> Products { get; set; }
        public DbSet<Registration> Registration { get; set; }
        public DbSet<RegistrationNotes> RegistrationNotes { get; set; }
        public DbSet<RegistrationFiles> RegistrationFiles { get; set; }
        public DbSet<Logging> Logging { get; set; }
        /// <summary>
        /// EF treats the view like a table keyed on Id by convention, so view rows that share an Id
        /// would come back as the same object.
        /// </summary>
        public DbSet<vw_RegistrationsList> vw_RegistrationsList { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, EF would look for plural table names such as Registrations and
            // Loggings instead of Registration and Logging.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }
    }

    public class Brands
    {
        public int Id { get; set; }
        public string BrandName { get; set; }
        public int SortOrder { get; set; }
        public bool Enabled { get; set; }
    }

    public class Products
    {
        public int Id { get; set; }
        /// <summary>
        /// Holds a Brands.Id; the model declares no relation, so EF checks nothing about it.
        /// </summary>
        public int BrandId { get; set; }
        public string ProductName { get; set; }
        public int SortOrder { get; set; }
        public string MaskRegEx { get; set; }
        public string TrueRegEx { get; set; }
        public int ExpirationDays { get; set; }
        public bool Enabled { get; set; }
    }

    public class Registration
    {
        public int Id { get; set; }
        /// <summary>
        /// Holds a Products.Id, with no relation declared in the model.
        /// </summary>
        public int ProductId { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNo { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string SerialNo { get; set; }
        /// <summary>
        /// DatePurchased and DateSubmitted are non-nullable, so reading a row with NULL in either
        /// throws; ExpirationDate may be NULL.
        /// </summary>
        public DateTime DatePurchased { get; set; }
        public DateTime DateSubmitted { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string CreatedBy { get; set; }
    }

    public class RegistrationNotes
    {
        public int Id { get; set; }
        public int RegistrationID { get; set; }
        public string UserId { get; set; }
        public string Note { get; set; }
        public DateTime CreatedDateTime { get; set; }
    }

    public class RegistrationFiles
    {
        public int Id { get; set; }
        public int RegistrationID { get; set; }
        public string UserID { get; set; }
        public string OriginalName { get; set; }
        public string ContentType { get; set; }
        public int Size { get; set; }
        /// <summary>
        /// The whole file is stored in the row, so loading a RegistrationFiles entity reads all of
        /// its bytes.
        /// </summary>
        public byte[] FileData { get; set; }
        public DateTime DateCreated { get; set; }
    }

    public class Logging
    {
        public int Id { get; set; }
        public string Caller { get; set; }
        public string Message { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>A registration with its product and brand, and its Status (Valid or Expired).</summary>
    public class vw_RegistrationsList
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNo { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string SerialNo { get; set; }
        public DateTime DatePurchased { get; set; }
        public DateTime DateSubmitted { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public int BrandId { get; set; }
        public string BrandName { get; set; }
        public string Status { get; set; }
    }
}
