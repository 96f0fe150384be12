/*
 * Keeps the device's settings, downloaded config, queued results, receipts, card number counter
 * and print choice in one database file through DataContext. Each load, save and counter method
 * takes the same lock and opens a fresh context through open(), which on first use creates the
 * data folder and the schema and remembers the file path. Settings, printer choice and config are
 * replaced as a whole inside a transaction: delete the rows, add the new ones, commit. Results are
 * queued as JSON keyed by EditedAt, so they can be read back in order and removed by key.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Soldevo.RestServer.Contract.Shop;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Stores settings, config and results on the device (registered by App) in the database
    /// "app.db" of the app's data folder; one call at a time.
    /// </summary>
    public class DataService
    {
        /// <summary>
        /// Serialises every database call, including the lazy creation in open(), so two threads
        /// never create the schema or draw a counter value at the same time.
        /// </summary>
        private readonly object _guard = new object();
        /// <summary>
        /// Null until open() has created the database once; from then on only the path is reused.
        /// </summary>
        private string _file;
        /// <summary>
        /// Null with the parameterless constructor, in which case open() asks IPlatformHelper for
        /// the folder.
        /// </summary>
        private readonly string _appDataDirectory;

        public DataService()
        {
        }

        /// <summary>
        /// appDataDirectory: the app's files folder, for the sync job that runs without the app
        /// (without its IPlatformHelper).
        /// </summary>
        public DataService(string appDataDirectory)
        {
            _appDataDirectory = appDataDirectory;
        }

        /// <summary>
        /// The stored settings; null before InitialSettings stored them.
        /// </summary>
        public DeviceSettings LoadSettings()
        {
            lock (_guard)
            {
                using (var db = open())
                    return db.Settings.FirstOrDefault();
            }
        }

        public void SaveSettings(DeviceSettings settings)
        {
            lock (_guard)
            {
                using (var db = open())
                using (var transaction = db.Database.BeginTransaction())
                {
                    // Delete and add run in one transaction, so a failure before Commit keeps the
                    // previous settings row and never leaves two.
                    db.Settings.ExecuteDelete();
                    db.Settings.Add(settings);
                    db.SaveChanges();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// The downloaded config; null before one was downloaded.
        /// </summary>
        public ProfiShopConfigDto LoadConfig()
        {
            lock (_guard)
            {
                using (var db = open())
                {
                    // The device row decides whether a config exists: without it null is returned
                    // even if other tables still hold rows.
                    var device = db.Devices.FirstOrDefault();
                    if (device == null)
                        return null;
                    return new ProfiShopConfigDto
                    {
                        Device = device,
                        AccountingPartner = db.AccountingPartners.FirstOrDefault(),
                        Events = db.Events.Include(e => e.PointOfSales).ToList(),
                        ChargingArticle = db.ChargingArticles.FirstOrDefault(),
                        Users = db.Users.ToList(),
                        Editions = db.Editions.ToList(),
                        Mandators = db.Mandators.ToList(),
                        DefireKeys = db.DefireKeys.ToList(),
                        Counters = db.Counters.FirstOrDefault(),
                        DataProperties = db.DataProperties.FirstOrDefault(),
                        WakeTimes = db.WakeTimes.ToList()
                    };
                }
            }
        }

        /// <summary>
        /// Replaces the stored config with config.
        /// </summary>
        public void SaveConfig(ProfiShopConfigDto config)
        {
            lock (_guard)
            {
                using (var db = open())
                using (var transaction = db.Database.BeginTransaction())
                {
                    // The points of sale refer to their events, so they go first.
                    db.PointOfSales.ExecuteDelete();
                    // After the points of sale, the remaining tables are cleared too, so nothing
                    // of the previous config survives next to the new one.
                    db.Events.ExecuteDelete();
                    db.Devices.ExecuteDelete();
                    db.AccountingPartners.ExecuteDelete();
                    db.ChargingArticles.ExecuteDelete();
                    db.Users.ExecuteDelete();
                    db.Editions.ExecuteDelete();
                    db.Mandators.ExecuteDelete();
                    db.DefireKeys.ExecuteDelete();
                    db.Counters.ExecuteDelete();
                    db.DataProperties.ExecuteDelete();
                    db.WakeTimes.ExecuteDelete();

                    // Single parts the config lacks are skipped, since AddRange cannot track a
                    // null entity.
                    db.AddRange(new object[] { config.Device, config.AccountingPartner, config.ChargingArticle, config.Counters, config.DataProperties }.Where(o => o != null));
                    // A missing list counts as empty, so that table simply stays empty.
                    db.Events.AddRange(config.Events ?? []);
                    db.Users.AddRange(config.Users ?? []);
                    db.Editions.AddRange(config.Editions ?? []);
                    db.Mandators.AddRange(config.Mandators ?? []);
                    db.DefireKeys.AddRange(config.DefireKeys ?? []);
                    db.WakeTimes.AddRange(config.WakeTimes ?? []);
                    // One SaveChanges inside the transaction: if it throws, the deletions are
                    // rolled back and the old config stays.
                    db.SaveChanges();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Queues result for the server, stamped with the next EditedAt.
        /// </summary>
        public void AddResult(ProfiShopResultDataDto result)
        {
            // Stamped before the lock and written into the caller's object, so the serialized JSON
            // and the EditedAt column carry the same value.
            result.EditedAt = DependencyService.Resolve<EditedAtGenerator>().Next();
            lock (_guard)
            {
                using (var db = open())
                {
                    db.Results.Add(new QueuedResult { EditedAt = result.EditedAt, Json = JsonSerializer.Serialize(result) });
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The queued results in EditedAt order.
        /// </summary>
        public List<ProfiShopResultDataDto> LoadResults()
        {
            lock (_guard)
            {
                // Sorting runs in the database; AsEnumerable moves the JSON deserialisation into
                // memory, where it can run.
                using (var db = open())
                    return db.Results.OrderBy(r => r.EditedAt).AsEnumerable().Select(r => JsonSerializer.Deserialize<ProfiShopResultDataDto>(r.Json)).ToList();
            }
        }

        /// <summary>
        /// Removes the queued results with these EditedAt values.
        /// </summary>
        public void RemoveResults(IEnumerable<long> editedAt)
        {
            // Materialised once before the lock; keys with no queued result delete nothing.
            var keys = editedAt.ToList();
            lock (_guard)
            {
                using (var db = open())
                    db.Results.Where(r => keys.Contains(r.EditedAt)).ExecuteDelete();
            }
        }

        /// <summary>
        /// The next running card number of this device: 1, 2, ...
        /// </summary>
        public int NextCardNumber()
        {
            lock (_guard)
            {
                using (var db = open())
                {
                    var counter = db.CardNumbers.FirstOrDefault();
                    // The first call adds the row with Last 0, so it returns 1.
                    if (counter == null)
                        db.CardNumbers.Add(counter = new CardNumberCounter());
                    counter.Last++;
                    // The increment is saved before the number is returned, so a number is never
                    // handed out twice, even after a restart.
                    db.SaveChanges();
                    return counter.Last;
                }
            }
        }

        /// <summary>
        /// The next running sale number of this device: one above the last stored receipt's.
        /// </summary>
        public int NextSaleNumber()
        {
            lock (_guard)
            {
                // The nullable cast makes Max give null on an empty table, so the first sale is 0
                // + 1 = 1; with a highest SaleNr of 41 it returns 42. The value is only computed,
                // not stored, so it advances once a receipt with it is added.
                using (var db = open())
                    return (db.Receipts.Max(r => (int?)r.SaleNr) ?? 0) + 1;
            }
        }

        public void AddReceipt(StoredReceipt receipt)
        {
            lock (_guard)
            {
                using (var db = open())
                {
                    db.Receipts.Add(receipt);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The stored receipts, newest first.
        /// </summary>
        public List<StoredReceipt> LoadReceipts()
        {
            lock (_guard)
            {
                // Descending SaleNr puts the newest sale first.
                using (var db = open())
                    return db.Receipts.OrderByDescending(r => r.SaleNr).ToList();
            }
        }

        /// <summary>
        /// The stored print route; null before one was chosen.
        /// </summary>
        public PrinterChoice LoadPrinterChoice()
        {
            lock (_guard)
            {
                using (var db = open())
                    return db.PrinterChoices.FirstOrDefault();
            }
        }

        public void SavePrinterChoice(PrinterChoice choice)
        {
            lock (_guard)
            {
                using (var db = open())
                using (var transaction = db.Database.BeginTransaction())
                {
                    // Same replace pattern as SaveSettings: at most one choice row remains.
                    db.PrinterChoices.ExecuteDelete();
                    db.PrinterChoices.Add(choice);
                    db.SaveChanges();
                    transaction.Commit();
                }
            }
        }

        private DataContext open()
        {
            if (_file == null)
            {
                // Uses the constructor's folder when given, otherwise the platform's; the
                // subfolder "data" holds the file.
                var folder = Path.Combine(_appDataDirectory ?? DependencyService.Resolve<IPlatformHelper>().AppDataDirectory, "data");
                // Does nothing when the folder already exists.
                Directory.CreateDirectory(folder);
                var file = Path.Combine(folder, "app.db");
                // EnsureCreated creates the schema only when the database is missing; an existing
                // file is left as it is.
                using (var db = new DataContext(file))
                    db.Database.EnsureCreated();
                // Set only after creation succeeded, so a failure is retried on the next call.
                _file = file;
            }
            // Each call gets its own short-lived context, which the caller disposes with its using
            // block.
            return new DataContext(_file);
        }
    }
}
