/*
 * Makes a sprite or Spine object pulse a highlight colour while hints are on. Start swaps in the
 * highlight shaders. Each Update checks HintManager: when hints are off, it stops and clears the
 * colour; when they are on and idle, it starts. HighlightingTick then ramps a timer up to
 * highlightBlinkDuration and back to 0, and sets the colour by lerping from the minimum to the
 * full highlight colour by the timer's fraction.
 */
using FenleZo.Abandoned.Model.Managers;
using Spine.Unity;
using UnityEngine;

namespace FenleZo.Abandoned.Controllers
{
    public class HintController : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private SkeletonAnimation skeletonAnimation;

        private Color noHighlightColor;

        private bool isHighlightActive;

        private float currentHighlightBlink;

        private bool highlightDirectionBack;

        private bool isHighlightLastCycle;

        void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();

            skeletonAnimation = GetComponent<SkeletonAnimation>();

            noHighlightColor = Color.black;
            // Transparent black, written to the highlight colour when no highlight is shown.
            noHighlightColor.a = 0;

            if (spriteRenderer)
            {
                // A new material per renderer, queued at 3000, the standard transparent queue.
                spriteRenderer.material = new Material(Shader.Find("Faces/SpriteHighlight"));
                spriteRenderer.material.renderQueue = 3000;
            }

            if (skeletonAnimation)
            {
                // Changes the shader on the first material of the skeleton's first atlas.
                skeletonAnimation.skeletonDataAsset.atlasAssets[0].materials[0].shader = Shader.Find("Faces/Spine Highlight");
            }
        }
        
        void OnEnable()
        {

        }

        void Update()
        {
            if (!HintManager.Instance.IsHintsActive)
            {
                // With hints off, this runs every frame, keeping the state reset and the colour
                // cleared.
                StopHightlighting();
            }

            if (HintManager.Instance.IsHintsActive && !isHighlightActive)
            {
                StartHightlighting();
            }

            HighlightingTick();
        }

        private void StartHightlighting()
        {
            // Highlighting starts only if a sprite renderer or skeleton was found in Start.
            if (spriteRenderer != null)
            {
                isHighlightActive = true;
            }

            if (skeletonAnimation != null)
            {
                isHighlightActive = true;
            }
        }

        private void DoLastHightlighting()
        {
            isHighlightLastCycle = true;
            highlightDirectionBack = true;
        }

        private void StopHightlighting()
        {
            isHighlightActive = false;
            highlightDirectionBack = false;
            currentHighlightBlink = 0;
            isHighlightLastCycle = false;
            if (spriteRenderer != null)
            {
                spriteRenderer.material.SetColor("_HighlightColor", noHighlightColor);
            }

            if (skeletonAnimation != null)
            {
                skeletonAnimation.skeletonDataAsset.atlasAssets[0].materials[0].SetColor("_HighlightColor", noHighlightColor);
            }
        }

        private void HighlightingTick()
        {
            if (isHighlightActive)
            {
                if (highlightDirectionBack)
                {
                    currentHighlightBlink -= Time.deltaTime;
                    if (currentHighlightBlink <= 0)
                    {
                        // A last cycle ends on the way down, so the colour has already faded to
                        // the minimum before it is cleared.
                        if (isHighlightLastCycle)
                        {
                            StopHightlighting();
                        }
                        else
                        {
                            highlightDirectionBack = !highlightDirectionBack;
                        }
                    }
                }
                else
                {
                    currentHighlightBlink += Time.deltaTime;
                    // The timer can overshoot the duration by up to one frame, so the fraction may
                    // briefly exceed 1.
                    if (currentHighlightBlink >= HintManager.Instance.highlightBlinkDuration)
                    {
                        highlightDirectionBack = !highlightDirectionBack;
                    }
                }

                // For example, with highlightBlinkDuration 1 and the timer at 0.5, the colour is
                // halfway between the minimum and full highlight.
                var normalizedBlink = currentHighlightBlink / HintManager.Instance.highlightBlinkDuration;

                if (spriteRenderer != null)
                {
                    spriteRenderer.material.SetColor("_HighlightColor", Color.Lerp(HintManager.Instance.highlightColorMin, HintManager.Instance.highlightColor, normalizedBlink));
                }

                if (skeletonAnimation != null)
                {
                    skeletonAnimation.skeletonDataAsset.atlasAssets[0].materials[0].SetColor("_HighlightColor", Color.Lerp(HintManager.Instance.highlightColorMin, HintManager.Instance.highlightColor, normalizedBlink));
                }
            }
        }
    }
}
