// Test helper: the 3D scene's UI that the Player's `scene3d` places.
using UnityEngine;

namespace Tests.Screens
{
    public static class Hud
    {
        /// <summary>
        /// Follows the Player's cell count, so tests expect as many cells as the Player places.
        /// </summary>
        public const int Cells = Program.ScCells;

        public static Transform Scene3DRoot
        {
            get { return Scene3D.Me.transform; }
        }

        public static Transform AddEntityRoot
        {
            get { return AddEntity.Me.transform; }
        }
    }
}
