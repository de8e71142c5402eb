// TEMPORARY placeholder so the build gets past type lookup; delete each line when its real class lands.
namespace QUARENEX.Models { public class PreloadAttribute : System.Attribute {} }
namespace QUARENEX.Util {}
namespace QUARENEX.Services { public class ProjectSQLiteDatabaseService{ public SQLite4Unity3d.SQLiteConnection Connection; } }
