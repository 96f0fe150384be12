/*
 * Database connector contract built on System.Data interfaces: it holds the database file,
 * password and encryption settings, initializes from a script, then hands out connections and
 * commands, runs queries and non-queries, reads typed values from readers, and manages connections
 * and compaction. It extends both hardware description interfaces, so the driver scan registers
 * implementations like any other driver.
 */
using System;
using System.Collections.Generic;

using System.IO;
using daldelor.Logging;

namespace daldelor.HAL
{
    /// <summary>
    /// Baseinterface for all Database Connectors
    /// </summary>
    public interface IDbConnector : IBaseHardwareDescription_2, IBaseHardwareDescription
    {
        /// <summary>
        /// CurrentVersion is read-only while RequiredVersion is settable; the states Init can
        /// report include wrongversion.
        /// </summary>
        int CurrentVersion { get; }
        int RequiredVersion { get; set; }
        DbConnectorState State { get; }
        ILogger Logger { get; set; }
        FileInfo DatabaseFile { get; set; }
        /// <summary>
        /// returns true if supported. only some DB need to know this
        /// </summary>
        bool IsLimitClauseSupported { get; }
        /// <summary>
        /// returns true if supported. only some DB need to know this
        /// </summary>
        bool IsTopClauseSupported { get; }
        /// <summary>
        /// Password and Encrypt are write-only, so callers cannot read the configured values back.
        /// </summary>
        string Password { set; }
        bool Encrypt { set; }
        bool DbFileExists { get; }
        
        /// <summary>
        /// Takes a script string and reports a DbConnectorState rather than a bool, so create,
        /// update, open and version failures stay distinguishable.
        /// </summary>
        DbConnectorState Init(string script);

        System.Data.IDbConnection GetConn();
        System.Data.IDbCommand CreateCommand();
        System.Data.IDbCommand CreateCommand(string sql);
        System.Data.IDbCommand CreateCommand(System.Text.StringBuilder sql);

        void AddParameterToParameterCollection(System.Data.IDataParameterCollection parameters, string parameterName, object value);
        void AddParameterToParameterCollection(System.Data.IDataParameterCollection parameters, string parameterName, object value, System.Data.SqlDbType type);
        void AddParameterToCommand(System.Data.IDbCommand command, string parameterName, object value);

        System.Data.IDataReader ExecuteQuery(System.Data.IDbCommand cmd);
        System.Data.IDataReader ExecuteQuery(string sql);
        System.Data.IDataReader ExecuteQuery(System.Text.StringBuilder sql);

        int ExecuteNonQuery(System.Data.IDbCommand cmd);
        int ExecuteNonQuery(string sql);
        int ExecuteNonQuery(System.Text.StringBuilder sql);

        /// <summary>
        /// Generic, generic-with-default and Type-based forms; the Type-based one returns object
        /// for callers that know the type only at run time.
        /// </summary>
        T ReadValue<T>(System.Data.IDataReader reader, string field);
        T ReadValue<T>(System.Data.IDataReader reader, string field, T defaultValue);
        object ReadValue(Type type, System.Data.IDataReader reader, string field);

		/// <summary>
		/// commits a transaction
		/// </summary>
		/// <param name="t">the transaction</param>
		void Commit (System.Data.IDbTransaction t);

        IList<string> GetFieldsInTable(string tablename);

        int GetDatabaseVersion();

        /// <summary>
        /// Connections are handled per thread: one method serves the calling thread, one takes a
        /// thread id, and DisposeAllConns covers all of them.
        /// </summary>
        void CloseAndDisposeThreadConn();
        void CloseAndDisposeConn(int threadId);
        void DisposeAllConns();

        /// <summary>
        /// Both overloads return a string; the second takes a target file, a new password and an
        /// encryption flag.
        /// </summary>
        string CompactDatabase(bool useExplicitTempFile);
        string CompactDatabase(FileInfo newFile, string newPassword, bool activateEncryption);

        string ShrinkDatabase();
    }
}
