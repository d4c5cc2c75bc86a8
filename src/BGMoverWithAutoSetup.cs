using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BGMoverWithAutoSetup : MonoBehaviour
{
    [SerializeField]
    private float XDistPerTick;

    private Material _material;

    // Use this for initialization
    void Start()
    {
        // Renderer.material gives this renderer its own material, so scrolling does not move other
        // renderers.
        _material = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // The offset grows with total time; XDistPerTick 0.1 after 5 seconds gives an offset of
        // 0.5.
        _material.mainTextureOffset = new Vector2(Time.time * XDistPerTick, 0);
    }
}
