using UnityEngine;

public class TextureChanger : MonoBehaviour
{
}
