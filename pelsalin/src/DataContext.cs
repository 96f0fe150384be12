/*
 * Stores the app's local data in one SQLite file through Entity Framework Core: the downloaded
 * config tables, queued results, the card-number counter, stored receipts and the printer choice.
 */
using Microsoft.EntityFrameworkCore;
using Soldevo.RestServer.Contract.Shop;

namespace pelsalin
{
    /// <summary>
    /// The app's SQLite database: the settings and the tables of the downloaded config, mapped by
    /// the DTOs' annotations.
    /// </summary>
    public class DataContext : DbContext
    {
        /// <summary>
        /// Path of the database file; every context built with the same path opens the same file.
        /// </summary>
        private readonly string _file;

        public DataContext(string file)
        {
            _file = file;
        }

        public DbSet<DeviceSettings> Settings { get; set; }
        public DbSet<DeviceDto> Devices { get; set; }
        public DbSet<AccountingPartnerDto> AccountingPartners { get; set; }
        public DbSet<ShopEventDto> Events { get; set; }
        public DbSet<ShopPointOfSalesDto> PointOfSales { get; set; }
        public DbSet<ChargingArticleDto> ChargingArticles { get; set; }
        public DbSet<UserDto> Users { get; set; }
        public DbSet<CardEditionDto> Editions { get; set; }
        public DbSet<MandatorDto> Mandators { get; set; }
        public DbSet<DefireKeyDto> DefireKeys { get; set; }
        public DbSet<CounterDto> Counters { get; set; }
        public DbSet<DataPropertiesDto> DataProperties { get; set; }
        public DbSet<WakeTimeDto> WakeTimes { get; set; }
        public DbSet<QueuedResult> Results { get; set; }
        /// <summary>
        /// Holds a single row: the last running number given to a card initialised on this device.
        /// </summary>
        public DbSet<CardNumberCounter> CardNumbers { get; set; }
        public DbSet<StoredReceipt> Receipts { get; set; }
        public DbSet<PrinterChoice> PrinterChoices { get; set; }

        /// <summary>
        /// Builds the SQLite connection string from the file path passed to the constructor, so the
        /// caller decides where the database lives.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite("Data Source=" + _file);
        }

        /// <summary>
        /// Only DefireKeyDto's composite key needs configuring here; the other entities take their
        /// keys and tables from their attributes.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Both key members carry [Key]; the annotations cannot give their order.
            modelBuilder.Entity<DefireKeyDto>().HasKey(k => new { k.SetId, k.Idx });
        }
    }
}
