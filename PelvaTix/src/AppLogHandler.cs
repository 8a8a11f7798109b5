/*
 * Records how long players were present, in fixed time windows, into a SQL Server Compact
 * database, and writes that log out as a CSV file. The constructor deletes and recreates the
 * database and starts the window timer, so each instance begins with an empty log. Start runs a
 * blocking loop on the calling thread. The loop adds up time while the Kinect manager reports any
 * player and, every logInterval milliseconds, has AddLogEvent insert one row for currentSegment.
 * ExportLogReport reads every row back in time order. Each database method opens and closes its
 * own connection, so no connection is held between calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlServerCe;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Timers;

namespace PelvaTix
{
    public class AppLogHandler
    {

        #region Members
        /// <summary>
        /// Must name the same file as the DataSource in connectionString, because CreateDatabase
        /// deletes this path and then creates the database through the connection string.
        /// </summary>
        string dbPath = "AppLog.sdf";
        string connectionString = "DataSource=AppLog.sdf;Max Database Size=3000;";

        /// <summary>
        /// Length in milliseconds of one logging window. It is also stored in each row, so
        /// TotalActiveTime can be read as a share of it: 4000 of 10000 means players were present
        /// 40% of that window.
        /// </summary>
        double logInterval = 10000;
        public string currentSegment = "";
        Stopwatch logTimer;

        /// <summary>
        /// Milliseconds in the current window with at least one player present. Start clears it
        /// after every window, whether or not a row was written.
        /// </summary>
        public double ActiveTime = 0;

        Stage stage;

        bool isLogging = false;

        #endregion Members

        #region Constructors

        public AppLogHandler(Stage s)
        {
            CreateDatabase();

            logTimer = Stopwatch.StartNew();
            stage = s;
        }

        #endregion Constructors

        #region Methods

        private void CreateDatabase()
        {
            // Discards any log from an earlier run; File.Delete does nothing when the file does
            // not exist.
            File.Delete(dbPath);
            SqlCeEngine engine = new SqlCeEngine(connectionString);
            engine.CreateDatabase();
            engine.Dispose();

            SqlCeConnection conn = new SqlCeConnection(connectionString);

            conn.Open();

            using (SqlCeCommand cmd = new SqlCeCommand())
            {
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                // TimeStamp is the primary key, so no two rows may share an insert time. Segment
                // holds up to 16 characters.
                cmd.CommandText = "CREATE TABLE log (" +
                                    "[TimeStamp] [datetime] PRIMARY KEY, " +
                                    "[Segment] [nvarchar](16), " +
                                    "[LogInterval] [float], " +
                                    "[TotalActiveTime] [float]" +
                                    ")";
                cmd.ExecuteNonQuery();
            }

            conn.Close();
            conn.Dispose();
        }

        public void Start()
        {
            isLogging = true;
            Stopwatch passTimer = Stopwatch.StartNew();

            // Blocks the calling thread until Stop clears isLogging, so Stop has to be called from
            // another thread.
            while (isLogging)
            {
                System.Threading.Thread.Sleep(1);

                if (stage.kinectManager.kinectPlayers.Count > 0)
                {
                    // Adds the milliseconds that this pass really took, as Sleep(1) usually lasts
                    // longer than 1 ms, so the total is comparable to the 10000 ms interval.
                    ActiveTime += passTimer.Elapsed.TotalMilliseconds;
                }
                // Restarted on every pass, with or without players, so time with no player present
                // is dropped instead of being carried into the next pass that sees one.
                passTimer.Restart();

                if (logTimer.ElapsedMilliseconds >= logInterval)
                {
                    // If currentSegment is empty no row is written, but ActiveTime is still
                    // cleared just below, so that window's time is not kept.
                    AddLogEvent();
                    ActiveTime = 0;

                    logTimer.Reset();

                    logTimer.Start();
                }
            }

            logTimer.Stop();
        }

        public void Stop()
        {
            isLogging = false;
        }

        public void ExportLogReport()
        {
            StreamWriter sw = new StreamWriter("AppLog" + DateTime.Now.Ticks.ToString() + ".csv");
            // The header names the four values of every row, each quoted and followed by a comma.
            sw.WriteLine("TimeStamp, Segment, LogInterval, TotalActiveTime");

            SqlCeConnection conn = new SqlCeConnection(connectionString);

            conn.Open();

            SqlCeDataReader reader = null;
            using (SqlCeCommand cmd = new SqlCeCommand())
            {
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT * FROM log ORDER BY TimeStamp ASC";

                // With CloseConnection, closing the reader also closes conn.
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (reader.Read())
                {
                    StringBuilder sb = new StringBuilder();

                    // Values are written in their default string form, so TimeStamp follows the
                    // current culture's date format.
                    sb.Append("\"" + reader["TimeStamp"] + "\",");
                    sb.Append("\"" + reader["Segment"] + "\",");
                    sb.Append("\"" + reader["LogInterval"] + "\",");
                    sb.Append("\"" + reader["TotalActiveTime"] + "\",");

                    sw.WriteLine(sb.ToString());
                }

                reader.Close();
            }

            sw.Close();
            sw.Dispose();

            conn.Close();
            conn.Dispose();
        }

        public void AddLogEvent()
        {
            if (currentSegment == "")
                return;

            SqlCeConnection conn = new SqlCeConnection(connectionString);

            conn.Open();

            using (SqlCeCommand cmd = new SqlCeCommand())
            {
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO log (" +
                                "[TimeStamp], " +
                                "[Segment], " +
                                "[LogInterval], " +
                                "[TotalActiveTime]" +
                                ") VALUES (" +
                                "@TimeStamp, " +
                                "@Segment, " +
                                "@LogInterval, " +
                                "@TotalActiveTime" +
                                ")";

                // Taken at insert time, so the stamp marks the end of the window it reports, not
                // its start.
                cmd.Parameters.AddWithValue("@TimeStamp", DateTime.Now);
                cmd.Parameters.AddWithValue("@Segment", currentSegment);
                cmd.Parameters.AddWithValue("@LogInterval", logInterval);
                cmd.Parameters.AddWithValue("@TotalActiveTime", ActiveTime);

                cmd.ExecuteNonQuery();
            }

            conn.Close();
            conn.Dispose();
        }
        #endregion Methods
    }
}
