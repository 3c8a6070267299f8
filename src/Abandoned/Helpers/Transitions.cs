/*
 * Builds the clickable transition areas of a location as child objects with 2D trigger colliders.
 * Initialize reparents this object and adds one edge strip for each direction listed in
 * Map.TRANSITIONS. The Add methods can also be called on their own for custom rectangular, polygon
 * or round areas and for a Back strip.
 */
using UnityEngine;

namespace Abandoned.Helpers
{
    public class Transitions : MonoBehaviour
    {
        public void Initialize(Transform parent)
        {
            // worldPositionStays false keeps this object's local placement under the new parent,
            // so the strip offsets below are relative to that parent.
            transform.SetParent(parent, false);
            
            TransitionType[] transitions = Map.TRANSITIONS;
            // A direction listed twice adds two strips with the same id; an empty list adds none.
            for (int i = 0, n = transitions.Length; i < n; i++)
            {
                if (transitions[i] == TransitionType.Left)
                {
                    AddLeft();
                }

                if (transitions[i] == TransitionType.Right)
                {
                    AddRight();
                }

                if (transitions[i] == TransitionType.Bottom)
                {
                    AddBottom();
                }

                if (transitions[i] == TransitionType.Top)
                {
                    AddTop();
                }
            }
        }
        
        public Transition AddRectangular(string id, TransitionType kind, float x, float y, float width, float height)
        {
            return Transition.Create(id, transform).Rectangle(kind, x, y, width, height);
        }

        public void AddPoly(string id, TransitionType kind, float x, float y)
        {
            // Only the offset is set, so the polygon keeps the collider's default shape.
            PolygonCollider2D poly = Transition.Create(id, transform).SetKind(kind).gameObject.AddComponent<PolygonCollider2D>();
            poly.isTrigger = true;
            poly.offset = new Vector2(x, y);
        }

        public void AddRound(string id, TransitionType kind, float x, float y, float radius)
        {
            CircleCollider2D circle = Transition.Create(id, transform).SetKind(kind).gameObject.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = radius;
            circle.offset = new Vector2(x, y);
        }

        /// <summary>
        /// Strips sit on the inner edge of a grid cell: with grid.x 20 and AREA_DEFAULT_SIZE 2, the
        /// left strip is centred at -(20 - 2) * 0.5 = -9, spanning -10 to -8, at full cell height.
        /// </summary>
        public void AddLeft()
        {
            Vector2 grid = Engine.Map.Grid;
            AddRectangular(
                "Left",
                TransitionType.Left,
                -(grid.x - Constants.AREA_DEFAULT_SIZE) * 0.5f,
                0,
                Constants.AREA_DEFAULT_SIZE, grid.y);
        }

        public void AddRight()
        {
            Vector2 grid = Engine.Map.Grid;
            AddRectangular(
                "Right",
                TransitionType.Right,
                (grid.x - Constants.AREA_DEFAULT_SIZE) * 0.5f,
                0,
                Constants.AREA_DEFAULT_SIZE, grid.y);
        }

        public void AddTop()
        {
            Vector2 grid = Engine.Map.Grid;
            AddRectangular(
                "Top",
                TransitionType.Top,
                0,
                (grid.y - Constants.AREA_DEFAULT_SIZE) * 0.5f,
                grid.x, Constants.AREA_DEFAULT_SIZE);
        }

        public void AddBottom()
        {
            Vector2 grid = Engine.Map.Grid;
            AddRectangular(
                "Bottom",
                TransitionType.Bottom, 
                0,
                -(grid.y - Constants.AREA_DEFAULT_SIZE) * 0.5f, 
                grid.x, Constants.AREA_DEFAULT_SIZE);
        }

        /// <summary>
        /// Same strip as Bottom but with teleportation audio; Initialize never adds it, since it
        /// matches only the four edge directions.
        /// </summary>
        public void AddBack()
        {
            Vector2 grid = Engine.Map.Grid;
            AddRectangular(
                "Back",
                TransitionType.Back,
                0,
                -(grid.y - Constants.AREA_DEFAULT_SIZE) * 0.5f,
                grid.x,
                Constants.AREA_DEFAULT_SIZE).SetAudio(TransitionAudio.Teleportation);
        }
    }
}
