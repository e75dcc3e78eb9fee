using PelraFen.Debug;
using PelraFen.Particles;
using PelraFen.Steering;
using Microsoft.Xna.Framework;

namespace PelraFen
{
	public class GameContext
	{
		#region Static Fields

		private static GameContext _context;

		#endregion

		#region Constructors

		private GameContext()
		{
		}

		// only can get instance from this property
		public static GameContext Current
		{
			get { return _context ?? (_context = new GameContext()); }
		}

		#endregion

		#region Public Properties

		public PlayerIndex ActivePlayerIndex { get; set; }

		public SteeringManager SteeringManager { get; set; }

		public ParticleSystemsManager ParticleSystemManager { get; set; }

		/// <summary>
		/// Gets or sets the TimeRuler.
		/// </summary>
		/// <value>The TimeRuler.</value>
		public TimeRuler TimeRuler { get; set; }

		#endregion
	}
}
