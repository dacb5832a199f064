// Stand-in for NGUI's UITexture widget: its material and colour only.
using UnityEngine;

public class UITexture : MonoBehaviour
{
	public Material material;
	public Color color = Color.white;
}
