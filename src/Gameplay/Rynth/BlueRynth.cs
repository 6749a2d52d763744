/*
 * Defines a blue creature that adds a speed change on top of the base bonus and plays its own
 * sound when freed, but only if a sound manager is deployed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
namespace Peldaro.Gameplay.Rynth
{
    public class BlueRynth : BasicRynth
    {
        /// <summary>
        /// Factor applied to the attached ship: speed 10 becomes 13 while attached and returns to
        /// about 10 once removed.
        /// </summary>
        float speedMultiplier = 1.3f;

        public BlueRynth(Peldaro in_game, Vector3 in_position, Vector2 in_size):base(in_game, in_position, in_size)
        {
            // The ship display and the cell both take the same blue colour.
            myDisplay.SpaceShipDisplay.Color = Color.Blue;
            myCell.SetColor(Color.Blue);
        }
        public override void ApplyBonus(SpaceShip spaceShipAttached)
        {
            base.ApplyBonus(spaceShipAttached);
            // RemoveBonus divides by the same multiplier, so several blue creatures can be removed
            // in any order.
            spaceShipAttached.Speed *= speedMultiplier;
        }

        public override void PlayFreeSound()
        {
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().PlayBlueRynthFreeSound();
            }
        }

        public override void RemoveBonus(SpaceShip spaceShipAttached)
        {
            base.RemoveBonus(spaceShipAttached);
            spaceShipAttached.Speed /= speedMultiplier;
        }
    }
}
