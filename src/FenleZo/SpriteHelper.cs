/*
 * At runtime, loads a texture from Resources at resourcePath each time the object is enabled,
 * wraps it in a centred sprite, and scales the object so that any texture width covers the same
 * world width as a 2048-pixel texture at originScale. Disabling clears the sprite and asks Unity
 * to unload assets that are no longer referenced.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace FenleZo {
    public class SpriteHelper : MonoBehaviour {
        private SpriteRenderer spriteRenderer;
        public string resourcePath;
        private Sprite sprite;

        public void GrabResourcePath() {
        }

        const int originWidth = 2048;
        Vector3 originScale = Vector3.one * 2.165527f;

        void Start () {
            Init();
        }

        private void Init() {
            if (spriteRenderer == null) {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }
        }
        
        void OnEnable () {
            if (!Application.isPlaying) {
                return;
            }

            // An empty path skips loading and keeps whatever sprite is already assigned.
            if (resourcePath == string.Empty) {
                return;
            }

            Init();
            
            var tex = Resources.Load(resourcePath) as Texture2D;

            if (tex != null) {
                spriteRenderer.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f));

                // Example: a 1024-pixel-wide texture gives a ratio of 2, doubling the base scale
                // so it spans the same width as a 2048-pixel one.
                var ratio = (float) originWidth / tex.width;
                transform.localScale = originScale * ratio;
            }
        }

        void OnDisable () {
            if (Application.isPlaying) {
                Init();

                spriteRenderer.sprite = null;
                Resources.UnloadUnusedAssets();
            }
        }

        public void UnsetBack() {
            Init();
            spriteRenderer.sprite = null;
        }
    }
}
