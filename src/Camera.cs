#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Spacewar
{
    /// <summary>
    /// Perspective camera looking at the origin.
    /// </summary>
    public class Camera
    {
        Matrix projection;
        Matrix view;
        /// <summary>
        /// Position used to build the view. The camera always looks at the origin with +Y up.
        /// </summary>
        Vector3 viewPosition;

        /// <summary>
        /// Get the projection Matrix
        /// </summary>
        public Matrix Projection
        {
            get { return projection; }
        }

        /// <summary>
        /// Get the view Matrix.
        /// </summary>
        public Matrix View
        {
            get { return view; }
        }

        /// <summary>
        /// Get or set the camera's view position.
        /// </summary>
        public Vector3 ViewPosition
        {
            get { return viewPosition; }
            // The view matrix is rebuilt only here. Until ViewPosition is first set, View stays at
            // its default value, which is not a valid look-at matrix.
            set
            {
                viewPosition = value;
                // Vector3.Up must not be parallel to the line toward the origin. If the position
                // lies on the Y axis, the look-at basis degenerates.
                view = Matrix.CreateLookAt(
                    viewPosition,
                    Vector3.Zero,
                    Vector3.Up);
            }
        }

        /// <summary>
        /// Constructs a new camera object.
        /// </summary>
        /// <param name="fov">Field of view.</param>
        /// <param name="aspectRatio">Aspect ratio.</param>
        /// <param name="nearPlane">Near plane distance.</param>
        /// <param name="farPlane">Far plane distance.</param>
        public Camera(float fov, float aspectRatio,
                      float nearPlane, float farPlane)
        {
            // Create the projection Matrix.  This Matrix will not change
            // during the game.
            projection = Matrix.CreatePerspectiveFieldOfView(
                fov, aspectRatio, nearPlane, farPlane);
        }
    }
}
