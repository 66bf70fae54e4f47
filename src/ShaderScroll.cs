using UnityEngine;

public class ShaderScroll : MonoBehaviour
{
    public Vector2 scrollSpeed;
    public Renderer rend;

    Vector2 scrollPoint = new Vector2(0, 0);

    // Use this for initialization
    void Start()
    {
        rend = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Speed is in texture units per second; (0.5, 0) scrolls half a tile each second.
        scrollPoint += scrollSpeed * Time.deltaTime;
        rend.material.SetTextureOffset("_MainTex", new Vector2(scrollPoint.x, scrollPoint.y));
    }
}
