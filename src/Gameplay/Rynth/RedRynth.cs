/*
 * Defines a red creature variant that recolors its display and cell and plays its own free sound
 * when the sound manager is deployed. While attached, it multiplies the ship's shadowModifier by
 * 1.5 and divides by the same factor when the bonus is removed.
 */
using Peldaro.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Procedural_Graphics;
using Peldaro.Environment;

namespace Peldaro.Gameplay.Rynth
{
    public class RedRynth : BasicRynth
    {
        float shadowPowerMultiplier = 1.5f;
        public RedRynth(Peldaro in_game, Vector3 in_position, Vector2 in_size)
            : base(in_game, in_position, in_size)
        {
            myDisplay.SpaceShipDisplay.Color = Color.Red;
            myCell.SetColor(Color.Red);
        }

        public override void ApplyBonus(SpaceShip spaceShipAttached)
        {
            base.ApplyBonus(spaceShipAttached);

            // RemoveBonus divides by the same multiplier, so several red creatures can be removed
            // in any order.
            spaceShipAttached.shadowModifier *= shadowPowerMultiplier;
        }

        public override void PlayFreeSound()
        {
            // Nothing is played while the sound manager is not deployed.
            if (SoundManager.IsDeployed)
            { 
                 SoundManager.Get().PlayRedRynthFreeSound();
            }
        }

        public override void RemoveBonus(SpaceShip spaceShipAttached)
        {
            base.RemoveBonus(spaceShipAttached);
            // Starting from 1.0, two red creatures give 2.25, and removing one returns the
            // modifier to 1.5.
            spaceShipAttached.shadowModifier /= shadowPowerMultiplier;
        }
    }
}
