using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// Chase camera: a spring pulls it towards a point offset from the chased position, so it
    /// follows the player smoothly. Level and EditorScreen set its target every frame.
    /// </summary>
    public class Camera
    {
        #region Chased object

        public Vector3 ChasePosition { get; set; }

        public Vector3 ChaseDirection { get; set; }

        public Vector3 Up { get; set; }

        #endregion

        #region Desired position

        /// <summary>
        /// Where the camera rests, relative to the chased position and its direction.
        /// </summary>
        public Vector3 DesiredPositionOffset { get; set; }

        Vector3 desiredPosition;

        /// <summary>
        /// Where the camera looks, relative to the chased position and its direction.
        /// </summary>
        public Vector3 LookAtOffset { get; set; }

        public Vector3 LookAt { get; set; }

        #endregion

        #region Spring

        float stiffness = 1800.0f;
        float damping = 600.0f;
        float mass = 50.0f;

        #endregion

        #region Perspective

        public float AspectRatio { get; set; }

        float fieldOfView = MathHelper.ToRadians(45.0f);

        public float NearPlaneDistance { get; set; }

        public float FarPlaneDistance { get; set; }

        #endregion

        #region Current state

        public Vector3 Position { get; private set; }

        /// <summary>
        /// The camera's speed; the clouds and the rain drift by it.
        /// </summary>
        public Vector3 Velocity { get; private set; }

        public Matrix View { get; private set; }

        public Matrix Projection { get; private set; }

        #endregion

        public Camera()
        {
            ChaseDirection = new Vector3(0, 0, -1);
            Up = Vector3.Up;
            AspectRatio = 4.0f / 3.0f;
            NearPlaneDistance = 1.0f;
            FarPlaneDistance = 10000.0f;
        }

        /// <summary>
        /// Works out the desired position and the look-at point from the chased position, in the
        /// frame that the chase direction and up give.
        /// </summary>
        void UpdateWorldPositions()
        {
            Matrix transform = Matrix.Identity;
            transform.Forward = ChaseDirection;
            transform.Up = Up;
            transform.Right = Vector3.Cross(Up, ChaseDirection);

            desiredPosition = ChasePosition + Vector3.TransformNormal(DesiredPositionOffset, transform);
            LookAt = ChasePosition + Vector3.TransformNormal(LookAtOffset, transform);
        }

        void UpdateMatrices()
        {
            View = Matrix.CreateLookAt(Position, LookAt, Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, AspectRatio, NearPlaneDistance, FarPlaneDistance);
        }

        /// <summary>
        /// Puts the camera at rest at its desired position, with no spring motion.
        /// </summary>
        public void Reset()
        {
            UpdateWorldPositions();

            Velocity = Vector3.Zero;
            Position = desiredPosition;

            UpdateMatrices();
        }

        /// <summary>
        /// Moves the camera one step along its spring towards the desired position.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            UpdateWorldPositions();

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector3 stretch = Position - desiredPosition;
            Vector3 force = -stiffness * stretch - damping * Velocity;
            Vector3 acceleration = force / mass;

            Velocity += acceleration * elapsed;
            Position += Velocity * elapsed;

            UpdateMatrices();
        }
    }
}
