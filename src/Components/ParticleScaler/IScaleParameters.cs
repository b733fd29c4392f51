/*
 * Two operations on parameters: update them, and revert them.
 */
namespace Components.ParticleScaler
{
    public interface IScaleParameters
    {
        void RevertParameters();

        void UpdateParameters();
    }
}
