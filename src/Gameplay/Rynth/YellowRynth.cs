/*
 * A yellow rynth that, on top of the shared bonus from BasicRynth, sets the attached ship's flag
 * for regenerating shadow power, clears that flag again on removal, and plays its own release
 * sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Gameplay.Rynth
{
    /// <summary>
    /// Yellow rynth: its bonus lets the attached ship regenerate shadow power
    /// </summary>
    public class YellowRynth : BasicRynth
    {
        public YellowRynth(Peldaro in_game, Vector3 in_position, Vector2 in_size) :
            base(in_game, in_position, in_size)
        {
            // The display cube and the cell are both set to yellow here, after the base
            // constructor has built them.
            this.myDisplay.SpaceShipDisplay.Color = Color.Yellow;
            this.myCell.SetColor(Color.Yellow);
        }

        public override void ApplyBonus(SpaceShip spaceShipAttached)
        {
            base.ApplyBonus(spaceShipAttached);
            spaceShipAttached.bHasYellowBuffToRegenShadowPower = true;
        }

        public override void PlayFreeSound()
        {
            // The sound is skipped when no sound manager is deployed, so Get is only reached once
            // one exists.
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().PlayYellowRynthFreeSound();
            }
        }

        public override void RemoveBonus(SpaceShip spaceShipAttached)
        {
            base.RemoveBonus(spaceShipAttached);
            spaceShipAttached.bHasYellowBuffToRegenShadowPower = false;
        }
    }
}
