/*
 * Runs SQL text against the database named by the cvDB connection string and returns the results
 * as a DataSet. Each call opens its own connection, fills a new DataSet through a SqlDataAdapter
 * and closes the connection on leaving the using block; the second overload also binds parameters.
 */
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Security;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.ComponentModel;

namespace cabbywsapp
{
	[WebService(Namespace = "cabbyview")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
    public class dbExecution

    {
        /// <summary>
        /// Read once, when the type is first used, so a missing cvDB entry fails there before any
        /// query runs.
        /// </summary>
        public static string cvDB = System.Configuration.ConfigurationManager.ConnectionStrings["cvDB"].ConnectionString;
        public dbExecution()
        {
        }

        public static DataSet cvQuery(string strQuery)
		{
			DataSet recordset = new DataSet();
			using (SqlConnection sql_con = new SqlConnection(cvDB))
			{
				sql_con.Open();
				SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand(strQuery, sql_con);
				adapter.Fill(recordset);
			}
			return recordset;
		}

        public static DataSet cvQuery(string strQuery, params SqlParameter[] parameters)
		{
			DataSet recordset = new DataSet();
			using (SqlConnection sql_con = new SqlConnection(cvDB))
			{
				sql_con.Open();
				SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand(strQuery, sql_con);
                if (parameters != null)
                {
                    // A null array leaves the command with no parameters. A SqlParameter can
                    // belong to only one command's collection, so callers build new ones for each
                    // call.
                    adapter.SelectCommand.Parameters.AddRange(parameters);
                }
				adapter.Fill(recordset);
			}
			return recordset;
		}
    }
}
