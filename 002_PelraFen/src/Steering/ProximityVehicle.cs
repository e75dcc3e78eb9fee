/*
 * Pooled steering vehicle that mirrors its position into a proximity database. Init allocates the
 * token and must run before Update, which pushes the new position every frame. ReleaseToken hands
 * the token back to the database, while Release only releases the behaviours and returns the
 * object to the shared pool.
 */
using PelraFen.Resources;

namespace PelraFen.Steering
{
    public class ProximityVehicle : SimpleVehicle
    {
        static readonly Pool<ProximityVehicle> Pool = new Pool<ProximityVehicle>(() => new ProximityVehicle());

        private IProximityDatabase<IVehicle> _pd;

        public ITokenForProximityDatabase<IVehicle> ProximityToken { get; set; }
        
        public static ProximityVehicle New()
        {
            return Pool.New();
        }

        public void Release()
        {
            foreach (var steeringBehaviour in Behaviours)
            {
                steeringBehaviour.Release();
            }
            
            Pool.Release(this);
        }
        
        public void Init(IProximityDatabase<IVehicle> pd)
        {
            _pd = pd;
            ProximityToken = pd.AllocateToken(this);
            RegenerateOrthonormalBasisUF(Forward);
            // Registers the starting position so the vehicle shows up in neighbour queries before
            // its first Update.
            ProximityToken.UpdateForNewPosition(Position);
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            
            ProximityToken.UpdateForNewPosition(Position);
        }

        public void ReleaseToken()
        {
            // Does nothing when Init has never run.
            if (_pd == null) return;
            
            _pd.ReleaseToken(ProximityToken);
        }
    }
}
