/*
 * Shows a container of sand as two sprite heights, top and bottom, with the sand on one side at a
 * time. The fill is counted in whole segments up to maxSegments, each segmentHeight tall.
 * ChangeSegments animates the fill toward a clamped target at segmentFillDuration per segment.
 * FlipContainer either swaps a full container's sides at once or lets the sand run to the other
 * side at that same rate. IsBusy refuses new changes and flips until the running animation ends,
 * and InitSegments must come first because it computes segmentHeight.
 */
using UnityEngine;

namespace Abandoned.Ta3.Puzzles
{
    public class W15Container : MonoBehaviour
    {  
        [Header("Data")]
        public int maxSegments = 2;

        [Header("Animation")]
        public float segmentFillDuration = 0.5f;

        [Header("UI")]
        public SpriteRenderer sandTop;
        public SpriteRenderer sandBottom;
        /// <summary>
        /// Height of the sand sprite when it holds maxSegments segments.
        /// </summary>
        public float fullSegmentHeight;

        private int segments;

        /// <summary>
        /// Segment count a running change animates toward; segments updates only when the change
        /// ends.
        /// </summary>
        private int targetSegments;
        /// <summary>
        /// True when the sand sits in sandTop, false when it sits in sandBottom.
        /// </summary>
        private bool isTop;

        private bool isSegmentChanging;
        private bool isContainerFlipping;

        private float segmentChangingTime;
        private float segmentChangingTimeTotal;

        private float flippingTime;

        private float segmentHeight;

        public void Init()
        {
            // With fullSegmentHeight 1 and maxSegments 2, each segment is 0.5 high.
            segmentHeight = fullSegmentHeight / maxSegments;
        }

        private void Start()
        {
        }

        private void Update()
        {
            TickSegmentsChange();

            TickFlipContainer();
        }

        public bool IsTop
        {
            get { return isTop; }
        }

        public int Segments
        {
            get { return segments; }
        }

        public int AvailableSegments
        {
            get { return maxSegments - segments; }
        }

        public bool IsBusy
        {
            get { return isSegmentChanging || isContainerFlipping; }
        }

        #region Container Logic

        public void InitSegments(bool isTop, int segments)
        {
            Init();

            this.isTop = isTop;
            UiUpdateSegments(segments);
        }

        public void ChangeSegments(int deltaSegments)
        {
            if (IsBusy)
            {
                return;
            }

            // The result is clamped to the range 0 to maxSegments: 2 + 3 with a maximum of 2 gives
            // 2.
            targetSegments = segments + deltaSegments;

            if (targetSegments < 0)
            {
                targetSegments = 0;
            }

            if (targetSegments > maxSegments)
            {
                targetSegments = maxSegments;
            }

            // Duration grows with the change: two segments at 0.5 s each take 1 s. A change of
            // zero gives a total of 0 and ends on the first tick.
            segmentChangingTimeTotal = segmentFillDuration * Mathf.Abs(targetSegments - segments);
            segmentChangingTime = 0f;

            isSegmentChanging = true;
        }

        private void TickSegmentsChange()
        {
            if (!isSegmentChanging)
            {
                return;
            }

            segmentChangingTime += Time.deltaTime;

            // Fill height is interpolated between the old and target segment counts; Lerp clamps
            // the fraction at 1.
            float newFillHeight = Mathf.Lerp(segments, targetSegments, segmentChangingTime / segmentChangingTimeTotal) * segmentHeight;

            // The last step snaps to the exact target and commits it to segments.
            if (segmentChangingTime >= segmentChangingTimeTotal)
            {
                newFillHeight = targetSegments * segmentHeight;
                segments = targetSegments;
                isSegmentChanging = false;
            }

            if (isTop)
            {
                UiSetTopSegmentFill(newFillHeight);
            } else
            {
                UiSetBottomSegmentFill(newFillHeight);
            }
        }

        public void FlipContainer()
        {
            if (IsBusy)
            {
                return;
            }

            // A full container swaps sides in one step, with no running sand.
            if (segments == maxSegments)
            {
                UiSetTopSegmentFill(0);
                UiSetBottomSegmentFill(0);
                isTop = !isTop;

                float newHeight = segments * segmentHeight;
                if (isTop)
                {
                    UiSetTopSegmentFill(newHeight);
                } else
                {
                    UiSetBottomSegmentFill(newHeight);
                }
                return;
            }

            flippingTime = 0f;

            isContainerFlipping = true;
        }

        private void TickFlipContainer()
        {
            if (!isContainerFlipping)
            {
                return;
            }

            flippingTime += Time.deltaTime;

            // Sand moves one segmentHeight per segmentFillDuration: with height 0.5 and duration
            // 0.5 s, 0.25 s moves 0.25.
            float flippingHeight = flippingTime/segmentFillDuration*segmentHeight;

            float topSegmentFillHeight;
            float bottomSegmentFillHeight;

            if (isTop)
            {
                // The side holding the sand shrinks by the amount moved while the other side grows
                // by the same amount.
                topSegmentFillHeight = segments*segmentHeight - flippingHeight;
                bottomSegmentFillHeight = flippingHeight;
            } else
            {
                topSegmentFillHeight = flippingHeight;
                bottomSegmentFillHeight = segments*segmentHeight - flippingHeight;
            }

            UiSetTopSegmentFill(topSegmentFillHeight);
            UiSetBottomSegmentFill(bottomSegmentFillHeight);

            // An empty container ends on the first tick, since its target height is zero.
            if (flippingHeight >= segmentHeight*segments)
            {
                isTop = !isTop;
                // The last frame overshoots, so the sand is set whole on its new end.
                UiUpdateSegments(segments);
                isContainerFlipping = false;
            }
        }

        #endregion

        #region UI Manipulation

        /// <summary>
        /// Stores the count and redraws: both sides are zeroed, then only the side holding the sand
        /// is filled.
        /// </summary>
        private void UiUpdateSegments(int segments)
        {
            this.segments = segments;

            UiSetTopSegmentFill(0);
            UiSetBottomSegmentFill(0);

            if (isTop)
            {
                UiSetTopSegmentFill(segmentHeight*segments);
            } else
            {
                UiSetBottomSegmentFill(segmentHeight*segments);
            }
        }
        
        private void UiSetTopSegmentFill(float fill)
        {
            UiSetSegmentFill(sandTop, fill);
        }

        private void UiSetBottomSegmentFill(float fill)
        {
            UiSetSegmentFill(sandBottom, fill);
        }

        /// <summary>
        /// SpriteRenderer.size changes the drawn height only when the renderer uses sliced or tiled
        /// draw mode; only y is replaced.
        /// </summary>
        private void UiSetSegmentFill(SpriteRenderer fillSegment, float fill)
        {
            Vector2 spriteSize = fillSegment.size;
            spriteSize.y = fill;
            fillSegment.size = spriteSize;
        }

        #endregion
    }

}
