/*
 * Scene singleton that holds the Location objects under a child named Locations and finds them by
 * name or by grid step. On Start it hides every location, loads saved progress and hands the saved
 * or starting location to TransitionManager.Load. The static EMPTY and TRANSITIONS properties
 * search the scene for a Map on every access.
 */
using Abandoned.Audio;
using Abandoned.Controllers;
using Abandoned.Structs;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;
using Zenject;

namespace Abandoned
{
    public class Map : Singleton<Map>
    {
        [SerializeField]
        private Sprite emptyLocation;
        
        [SerializeField]
        private string music;
        
        /// <summary>
        /// Directions for which Transitions.Initialize builds edge strips.
        /// </summary>
        [SerializeField]
        private TransitionType[] transitions;
        
        [SerializeField]
        private bool showLabels = true;

        [SerializeField]
        private float offset = 0.8f;
        
        /// <summary>
        /// Size of one location cell in world units; Transitions sizes and places its edge strips
        /// from it.
        /// </summary>
        [SerializeField]
        private Vector2 grid;
        
        [SerializeField]
        private Location begin;

        [Inject]
        private TransitionManager _transitionManager;

        private Transform root;

        public string LocationName => _transitionManager.LocationName;
        
        public static Sprite EMPTY => FindObjectOfType<Map>().emptyLocation;

        /// <summary>
        /// A null array becomes an empty one so callers can loop without a check; a Map must exist
        /// in the scene.
        /// </summary>
        public static TransitionType[] TRANSITIONS => FindObjectOfType<Map>().transitions ?? new TransitionType[0];
        
        public Vector2 Grid => grid;

        public Transform Root
        {
            get
            {
                // Found once and cached; Unity's null comparison makes a destroyed child get
                // looked up again.
                if (root == null)
                {
                    root = transform.Find("Locations");
                }

                return root;
            }
        }

        private Location[] _locations;
        
        public Location[] Locations
        {
            get
            {
                // Collected once, inactive children included, because locations may already be
                // hidden; locations added later are not picked up, and without a Locations child
                // this stays null.
                if (_locations == null && Root != null)
                {
                    _locations = Root.GetComponentsInChildren<Location>(true);
                }

                return _locations;
            }
        }

        private void Start()
        {
            for (int i = 0, n = Locations.Length; i < n; i++)
            {
                _locations[i].gameObject.SetActive(false);
            }
            
            // The callback runs when LoadProgress finishes; a null or empty saved name falls back
            // to begin.
            StartCoroutine(SavesManager.Instance.LoadProgress(delegate
            {
                string last = SavesManager.Instance.LastLocation;

                if (last != null && last != string.Empty)
                {
                    _transitionManager.Load(GetLocation(last));
                }
                else
                {
                    // Set to begin
                    _transitionManager.Load(GetLocation(begin.name));
                }
            }));
        }

        /// <summary>
        /// Name lookup for Teleportation and Instant, null for None, a grid step otherwise. Back
        /// falls into the grid step, where GetOffset adds nothing, so it finds the first location
        /// sharing the origin's coordinate.
        /// </summary>
        public Location GetLocation(Transition from, TransitionType transition, string destination)
        {
            if (transition == TransitionType.Teleportation || transition == TransitionType.Instant)
            {
                return GetLocation(destination);
            }

            return transition == TransitionType.None ? null : GetLocation(from, transition);
        }
        
        /// <summary>
        /// Linear search by GameObject name; if names repeat, the first match wins.
        /// </summary>
        public Location GetLocation(string destination)
        {
            foreach (Location location in Locations)
            {
                if (location.name == destination)
                {
                    return location;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Right raises x, Top raises y and Bottom lowers it, so y grows upward; other kinds leave
        /// the offset as constructed.
        /// </summary>
        private Coordinate GetOffset(TransitionType transition)
        {
            Coordinate offset = new Coordinate();
            
            switch (transition)
            {
                case TransitionType.Left:
                    offset.x--;
                    break;
                case TransitionType.Right:
                    offset.x++;
                    break;
                case TransitionType.Top:
                    offset.y++;
                    break;
                case TransitionType.Bottom:
                    offset.y--;
                    break;
            }
            
            return offset;
        }
        
        public Location GetLocation(Location location, TransitionType transition)
        {
            if (transition == TransitionType.None || transition == TransitionType.Teleportation || transition == TransitionType.Instant)
            {
                return null;
            }
            
            // From (2, 3) a Right step looks for (3, 3); with no location there the result is
            // null. It searches Engine.Map.Locations, not this instance's list.
            Coordinate coordinate = location.coordinate + GetOffset(transition);

            foreach (Location item in Engine.Map.Locations)
            {
                if (item.coordinate == coordinate)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Steps from the location that owns the transition.
        /// </summary>
        public Location GetLocation(Transition from, TransitionType transition)
        {
            return GetLocation(from.Location, transition);
        }
    }
}
