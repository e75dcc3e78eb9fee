using PelraFen;
using PelraFen.Effects;
using PelraFen.Shapes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Entities.UI
{
    public class PowerBar
    {
        /// <summary>
        /// The number of edges in the poly ring.
        /// </summary>
        private const int PowerRingNumEdges = 512;

        /// <summary>
        /// The poly ring.
        /// </summary>
        private readonly DonutShape _powerRing;

        /// <summary>
        /// The radius of the health ring.
        /// </summary>
        private readonly int _ringRadius;

        /// <summary>
        /// The left health bar's rotation.
        /// </summary>
        private float _leftBarRotation;

        /// <summary>
        /// The right health bar's rotation.
        /// </summary>
        private float _rightBarRotation;

        private float _currentHealth;
        private int _healthChangedTime;
        private float _targetHealth;

        private int _powerChangeAnimationDuration = 100;

        /// <summary>
        /// The translation matrix.
        /// </summary>
        private Matrix _ringTranslation;



        /// <summary>
        /// The power ring's colour binding.
        /// </summary>
        private Vector4EffectParameterBinding _colorBinding;

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerBar" /> class.
        /// </summary>
        public PowerBar()
        {
            _ringRadius = 265;

            var donutMaterial = Engine.Instance.LoadContent<Material>("materials/powerBar");
            _colorBinding = (Vector4EffectParameterBinding)donutMaterial.FindEffectParameterBinding("color");
            _colorBinding.Value = Color.Blue.ToVector4();

            _powerRing = new DonutShape(PowerRingNumEdges, _ringRadius, 246, donutMaterial, Vector2.Zero)
            {
                ShowNSegments = 256
            };

            _ringTranslation = Matrix.CreateTranslation(-265, -265, 0);
        }

        /// <summary>
        /// Gets or sets the color of the power ring.
        /// </summary>
        /// <value>
        /// The color of the power ring.
        /// </value>
        public Color Color
        {
            get { return new Color(_colorBinding.Value); }
            set { _colorBinding.Value = value.ToVector4(); }
        }

        public void SetTargetHealth(float targetHealth)
        {
            _currentHealth = MathHelper.SmoothStep(_currentHealth, _targetHealth, (float)((GlobalState.Time.TotalGameTime.TotalMilliseconds - _healthChangedTime) / _powerChangeAnimationDuration));
            _targetHealth = targetHealth;
            _healthChangedTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public void Update()
        {
            var health = MathHelper.SmoothStep(_currentHealth, _targetHealth, (float)((GlobalState.Time.TotalGameTime.TotalMilliseconds - _healthChangedTime) / _powerChangeAnimationDuration));
            
            _powerRing.ShowNSegments = (int)MathHelper.Max((int)((health / 200) * PowerRingNumEdges), 1);

            _leftBarRotation = MathHelper.Pi + MathHelper.PiOver2  * (health / 100f);
            _rightBarRotation = MathHelper.PiOver2 * (health / 100f);
        }

        /// <summary>
        /// Draws the specified projection matrix.
        /// </summary>
        /// <param name="projection">The projection matrix.</param>
        public void Draw(Matrix projection)
        {
            if (_powerRing.ShowNSegments == 0)
                return;

            var matrix = _ringTranslation *
                         Matrix.CreateRotationZ(_leftBarRotation) *
                         Matrix.CreateTranslation(1280 / 2f, 720 / 2f, 0.0f) *
                         projection;
            _powerRing.Draw(matrix);

            matrix = _ringTranslation *
                         Matrix.CreateRotationZ(_rightBarRotation) *
                         Matrix.CreateTranslation(1280 / 2f, 720 / 2f, 0.0f) *
                         projection;
            _powerRing.Draw(matrix);
        }
    }
}
