/*
 * Provides connectivity checks that report their result in a NetworkResult instead of throwing.
 * Both test methods measure wall-clock time from their start, record it on success and on failure,
 * and store the error text. GetLocalIPAddress resolves the machine's own host name and returns its
 * first IPv4 address.
 */
using System;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;

namespace SOLMEREX.Helpers
{
    public class Network
    {
        public class NetworkResult
        {
            public double PingMilliseconds { get; set; } = 0;
            /// <summary>
            /// "None" means the check succeeded; otherwise this holds the exception message or the
            /// name of a non-success IPStatus.
            /// </summary>
            public string ErrorMessage { get; set; } = "None";
        }

        /// <summary>
        /// FUNCTION called to test if the connection string is okay and prudce a PING return.
        /// </summary>
        /// <param name="strConnection"></param>
        /// <returns></returns>
        public static NetworkResult TestSQLConnection(string strConnection)
        {
            DateTime dt = DateTime.Now;
            NetworkResult returnResult = new NetworkResult();

            try
            {
                using (SqlConnection conn = new SqlConnection(strConnection))
                {
                    conn.Open();
                    conn.Close();
                    // The time covers opening and closing the connection only, with no query run.
                    returnResult.PingMilliseconds = (DateTime.Now - dt).TotalMilliseconds;
                }
            }
            catch (Exception ex)
            {
                // Time is recorded on failure too, so a connection timeout shows as a long
                // duration alongside the error.
                returnResult.PingMilliseconds = (DateTime.Now - dt).TotalMilliseconds;
                returnResult.ErrorMessage = ex.Message;
            }

            return returnResult;
        }

        /// <summary>
        /// FUNCTION called to ping a host and produce a PING return.
        /// </summary>
        /// <param name="nameOrAddress"></param>
        /// <returns></returns>
        public static NetworkResult TestPingHost(string nameOrAddress)
        {
            DateTime dt = DateTime.Now;
            NetworkResult returnResult = new NetworkResult();
            Ping pinger = null;

            try
            {
                pinger = new Ping();
                PingReply reply = pinger.Send(nameOrAddress);
                returnResult.PingMilliseconds = (DateTime.Now - dt).TotalMilliseconds;
                // A reply can come back without an exception and still fail, for example TimedOut;
                // the status name is then stored. PingMilliseconds is elapsed time around Send,
                // not reply.RoundtripTime.
                if (reply.Status != IPStatus.Success) returnResult.ErrorMessage = reply.Status.ToString();
            }
            catch (Exception ex)
            {
                returnResult.PingMilliseconds = (DateTime.Now - dt).TotalMilliseconds;
                returnResult.ErrorMessage = ex.Message;
            }
            finally
            {
                // Disposed in finally so the Ping is released whether Send succeeded or threw.
                if (pinger != null) pinger.Dispose();
            }

            return returnResult;
        }




        public static string GetLocalIPAddress()
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }

            // Returns an empty string when the host has no IPv4 address; exceptions from Dns calls
            // reach the caller.
            return "";
        }
    }
}
