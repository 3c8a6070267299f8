/*
 * Runs a wheel of W15Container objects. Rotate turns the wheel one step, after which the
 * containers at the old and new bottom index flip their sand. OpenDumper pours sand between the
 * bottom container and a neighbor picked by a fractional position. Both are refused while the
 * wheel turns or any container animates. Each frame, segment counts are compared with
 * solvedSegments, and the first match sets resultValue to 1.
 */
using Abandoned.Cola;
using UnityEngine;

namespace Abandoned.Ta3.Puzzles
{
    public class W15Logic : MonoBehaviour
    {
        [Header("UI")]
        public W15Container[] containers;
        public AnimationCurve rotateCurve;

        [Header("Puzzle")]
        public int startBottomContainer;
        public int[] initSegments;
        public int[] solvedSegments;

        [Header("Result")] 
        public AbstractValue resultValue;

        public float rotateDuration = 1f;

        /// <summary>
        /// Counts up without limit; it is reduced modulo the container count wherever it picks a
        /// container.
        /// </summary>
        private int bottomContainer;

        private float stepAngle;

        private bool isRotating;
        private float currentRotateDuration;

        private bool isPuzzleSolved;

        // Use this for initialization
        void Start()
        {
            bottomContainer = startBottomContainer;
            // Four containers give 90 degrees per step.
            stepAngle = 360f/containers.Length;

            for (int i = 0; i < containers.Length; i++)
            {
                // Only the container at startBottomContainer starts with its isTop flag set;
                // initSegments needs one entry per container.
                containers[i].InitSegments(i == bottomContainer, initSegments[i]);
            }
        }
	
        // Update is called once per frame
        void Update()
        {
            TickRotate();

            TickPuzzleSolved();
        }

        private bool IsBusy
        {
            get
            {
                if (isRotating)
                {
                    return true;
                }

                for (int i = 0; i < containers.Length; i++)
                {
                    if (containers[i].IsBusy)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #region Rotation

        public void Rotate()
        {
            if (IsBusy)
            {
                return;
            }

            // Advances by one; TickRotate then turns from the old angle to the new one.
            bottomContainer++;

            currentRotateDuration = 0f;

            isRotating = true;
        }

        private void TickRotate()
        {
            if (isRotating)
            {
                currentRotateDuration += Time.deltaTime;

                // With 90-degree steps, going from index 1 to 2 eases from 90 to 180 degrees along
                // rotateCurve.
                float rotateAngle = Mathf.Lerp(stepAngle*(bottomContainer - 1),
                    stepAngle*bottomContainer,
                    rotateCurve.Evaluate(currentRotateDuration/rotateDuration));

                transform.rotation = Quaternion.Euler(0f, 0f, rotateAngle);

                if (currentRotateDuration >= rotateDuration)
                {
                    FinishRotate();
                }
            }
        }

        private void FinishRotate()
        {
            isRotating = false;

            // Both the container that left the bottom and the one that arrived flip, using the
            // wrapped indices.
            containers[(bottomContainer - 1) % containers.Length].FlipContainer();
            containers[bottomContainer % containers.Length].FlipContainer();
        }

        #endregion

        #region Dumper Logic

        public void OpenDumper(float position)
        {
            if (IsBusy)
            {
                return;
            }

            // A whole number gives the same index twice, and then there is nothing to pour between.
            int positionA = Mathf.FloorToInt(position) % containers.Length;
            int positionB = Mathf.CeilToInt(position) % containers.Length;

            int bottomContainerPosition = bottomContainer%containers.Length;

            // Pours only between two containers when the bottom container is one of the two ends.
            if (positionA == positionB || positionA != bottomContainerPosition && positionB != bottomContainerPosition)
            {
                return;
            }

            // Sand always flows into the bottom container: with four containers and the bottom at
            // 3, position 2.5 pours from 2 into 3, and 3.5 pours from 0 into 3.
            int from = positionA;
            int to = positionB;
            if (positionA == bottomContainerPosition)
            {
                to = positionA;
                from = positionB;
            }

            FillContainer(from, to);
        }

        private void FillContainer(int from, int to)
        {
            if (containers[to].AvailableSegments > 0)
            {
                int segmentsToMove;
                // Moves as much as fits: with room for 1 and a source of 2, one segment moves and
                // one stays behind.
                if (containers[to].AvailableSegments >= containers[from].Segments)
                {
                    segmentsToMove = containers[from].Segments;
                } else
                {
                    segmentsToMove = containers[to].AvailableSegments;
                }

                // Both containers animate at once; a source of 0 gives both a change of zero.
                containers[from].ChangeSegments(-1*segmentsToMove);
                containers[to].ChangeSegments(segmentsToMove);
            }
        }

        private void CheckPuzzle()
        {
            if (isPuzzleSolved)
            {
                return;
            }

            // Assumed solved until a required count differs; once solved, later calls return at
            // once.
            isPuzzleSolved = true;

            for (int i = 0; i < containers.Length; i++)
            {
                // A solvedSegments entry of 0 or less places no requirement on that container.
                if (solvedSegments[i] > 0 && containers[i].Segments != solvedSegments[i])
                {
                    isPuzzleSolved = false;
                }
            }
            
            if (isPuzzleSolved)
            {
                resultValue.Value = 1;
            }
        }

        private void TickPuzzleSolved()
        {
            CheckPuzzle();
        }
        #endregion
    }

}
