// TEMPORARY placeholder so the build gets past type lookup; delete each line when its real class lands.
namespace QUARENEX.Views { public class ShopGachaPanelView : BasePanelView {} }
