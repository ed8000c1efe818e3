/*
 * Exposes two script-callable web methods that put a cabby account on or off duty. Each first runs
 * a parameterized SELECT for a TBL_CABBY row matching the given name and password, and returns
 * "error" when none matches. Otherwise it updates that row through dbExecution.cvQuery: setCabby
 * stores the position and sets the active flag to "yes", and stopCabby sets it to "no". Null
 * arguments are sent as empty strings.
 */
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;

namespace cabbywsapp
{
[System.Web.Script.Services.ScriptService]
public class wsapp : System.Web.Services.WebService {

	/* Start Account Methods */


    [WebMethod]
    public string setCabby(string user, string pass, string lat, string lng)
    {
        DataSet auth;

        auth = dbExecution.cvQuery(
            "SELECT * FROM TBL_CABBY WHERE TBL_CABBY.CABBY_NAME = @user AND TBL_CABBY.CABBY_PASSWORD = @pass",
            new SqlParameter("@user", user ?? ""),
            new SqlParameter("@pass", pass ?? "")
        );

        // Filling from a SELECT adds a table even when no rows come back, so Tables[0] exists and
        // zero rows means no credentials matched.
        if (auth == null || auth.Tables[0].Rows.Count == 0) {
            return "error";
        } else {

            string active = "yes";
         
            // The UPDATE goes through the same fill-based helper. Its DataSet is discarded and the
            // affected row count is not read.
            dbExecution.cvQuery(
                "UPDATE TBL_CABBY SET TBL_CABBY.CABBY_LAT = @lat, TBL_CABBY.CABBY_LNG = @lng, TBL_CABBY.CABBY_ACTIVE = @active WHERE TBL_CABBY.CABBY_NAME = @user AND TBL_CABBY.CABBY_PASSWORD = @pass",
                new SqlParameter("@lat", lat ?? ""),
                new SqlParameter("@lng", lng ?? ""),
                new SqlParameter("@active", active),
                new SqlParameter("@user", user ?? ""),
                new SqlParameter("@pass", pass ?? "")
            );

            return "success";
        }
    }

    [WebMethod]
    public string stopCabby(string user, string pass)
    {
        DataSet auth;

        auth = dbExecution.cvQuery(
            "SELECT * FROM TBL_CABBY WHERE TBL_CABBY.CABBY_NAME = @user AND TBL_CABBY.CABBY_PASSWORD = @pass",
            new SqlParameter("@user", user ?? ""),
            new SqlParameter("@pass", pass ?? "")
        );

        if (auth == null || auth.Tables[0].Rows.Count == 0)
        {
            return "error";
        }
        else
        {
            // Only the active flag changes, so the last stored latitude and longitude stay in the
            // row.
            string active = "no";
            dbExecution.cvQuery(
                "UPDATE TBL_CABBY SET TBL_CABBY.CABBY_ACTIVE = @active WHERE TBL_CABBY.CABBY_NAME = @user AND TBL_CABBY.CABBY_PASSWORD = @pass",
                new SqlParameter("@active", active),
                new SqlParameter("@user", user ?? ""),
                new SqlParameter("@pass", pass ?? "")
            );
            return "success";
        }
    }

    public wsapp()
    {
    }
}
}
