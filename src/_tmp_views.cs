// TEMPORARY placeholder so the build gets past type lookup; delete each line when its real class lands.
namespace QUARENEX.Managers { public class ViewManager{} public class SoundManager{} public class UpdateManager{} }
namespace QUARENEX.Views { public class UIAnimation : UnityEngine.MonoBehaviour{} public class NpcAnimator : UnityEngine.MonoBehaviour{} }
