/*
 * Holds one process-wide MongoDB database handle, built from a connection string in the web app
 * settings.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using System;
using System.Web.Configuration;

namespace JallaTia.Classes
{
    public static class Database
    {
        public static IMongoDatabase Current { get; private set; }
        /// <summary>
        /// Runs once, before Current is first read. If reading the settings throws, or the value is
        /// missing or empty, a local default connection is used instead. The database name is
        /// fixed.
        /// </summary>
        static Database()
        {
            string connection = "";
            try
            {
                connection = WebConfigurationManager.AppSettings["mongoConnection"];
            }
            catch (Exception)
            {
                connection = "mongodb://localhost:27017";
            }
            if (string.IsNullOrEmpty(connection))
            {
                connection = "mongodb://localhost:27017";
            }
            Current = new MongoClient(connection).GetDatabase("BackupDb");
        }
    }
}
