// TEMPORARY placeholder so the build gets past type lookup; delete each line when its real class lands.
namespace QUARENEX.Services { public class IAPService{} public class SocialService{} public class QUARENEXFacebookService{} public class ServerEventService{} public class ServerMailService{} public class TenjinService{} }
namespace Facebook.Unity {}
namespace GooglePlayGames {}
namespace Michsky.UI.ModernUIPack {}
namespace PSM {}
namespace SkinnedEffects {}
namespace Soldavex.Base.Services {}
namespace Soldavex.Base.Utilities {}
namespace Spine {}
namespace Spine.Unity {}
namespace Tayx.Graphy {}
namespace SQLite4Unity3d { public class SQLiteConnection : SQLite.SQLiteConnection { public SQLiteConnection() : base(":memory:") {} } }
namespace Melsatra { public static class SC{} public static class SecureRandom{} } namespace Melsatra.Data { public interface IUnitOfWork{} } namespace Melsatra.AdsService { public interface IAdsService{} } namespace Melsatra.EventService { public class ServerEventInfo{} } namespace Pixio { public static class SC{} } namespace Pixio.AdsService { public interface IAdsService{} }
