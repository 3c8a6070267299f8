/*
 * Moves a cursor over a (maxX+1) × (maxY+1) grid with wrap-around. Each step writes pending
 * coordinates to the pre values, and FinalizeXYMove copies them into the committed values. The
 * combined value packs the position as y × 100 + x.
 */
using UnityEngine;

namespace Abandoned.Ta3.Puzzles
{
    public class ElShLogic : MonoBehaviour
    {
        [Header("Coordinates")]
        public int x;
        public int y;
     
        [Header("Setup")]
        public int maxX = 2;
        public int maxY = 2;
        
        public Cola.AbstractValue preXValue;
        public Cola.AbstractValue preYValue;
        public Cola.AbstractValue preXyValue;
        
        public Cola.AbstractValue xValue;
        public Cola.AbstractValue yValue;
        public Cola.AbstractValue xyValue;

        void Start()
        {
            // Resets the cursor without writing any values; the pre values change only on the
            // first step.
            x = y = 0;
        }

        void AddX(int deltaX)
        {
            x += deltaX;

            // Wraps both ways. With maxX 2, SubX from 0 gives -1 and becomes 2, and AddX from 2
            // gives 3 % 3 = 0.
            if (x < 0)
            {
                x = maxX;
            }

            x %= maxX + 1;
            
            preXValue.Value = x;
            // For example x 2 and y 1 give 102; the packing stays distinct only while x is below
            // 100.
            preXyValue.Value = y * 100 + x;
        }
        
        void AddY(int deltaY)
        {
            y += deltaY;
            
            if (y < 0)
            {
                y = maxY;
            }
            
            y %= maxY + 1;
            
            preYValue.Value = y;
            preXyValue.Value = y * 100 + x;
        }

        public void AddX()
        {
            AddX(1);
        }
        
        public void SubX()
        {
            AddX(-1);
        }
        
        public void AddY()
        {
            AddY(1);
        }
        
        public void SubY()
        {
            AddY(-1);
        }
   
        /// <summary>
        /// Commits the pending position at once, so steps made before this call are applied
        /// together.
        /// </summary>
        public void FinalizeXYMove()
        {
            xValue.Value = preXValue.Value;
            yValue.Value = preYValue.Value;
            xyValue.Value = preXyValue.Value;
        }
    }
}
