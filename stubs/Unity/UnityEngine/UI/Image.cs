// Stand-in for Unity's UnityEngine.UI.Image (not the real engine): only a field type here.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
	}
}
