// TEMPORARY placeholder so the build gets past type lookup; delete each line when its real class lands.
namespace UnityEngine { public class Object{} public class Component:Object{ public GameObject gameObject; public Transform transform;} public class Behaviour:Component{} public class MonoBehaviour:Behaviour{} public class GameObject:Object{} public class Transform:Component{} public class RectTransform:Transform{} public struct Color32{} public struct Color{} public class HeaderAttribute:System.Attribute{public HeaderAttribute(string s){}} public class Canvas:Behaviour{} public class Sprite:Object{} }
namespace UnityEngine.UI { public class Button:UnityEngine.MonoBehaviour{} public class Image:UnityEngine.MonoBehaviour{} public class Text:UnityEngine.MonoBehaviour{} public class LayoutGroup:UnityEngine.MonoBehaviour{} public class ScrollRect:UnityEngine.MonoBehaviour{} }
namespace UnityEngine.SceneManagement {}
namespace UnityEngine.Networking {}
namespace UnityEngine.Assertions {}
namespace UnityEngine.Purchasing {}
namespace DG.Tweening {}
