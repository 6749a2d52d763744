using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Levels;
using Peldaro.Ennemies;
using Peldaro.Abilities;

namespace Peldaro.Gameplay.Rynth
{
    /// <summary>
    /// While attached, raises the shared static ShadowWeaponBasic.baseShadowPower by
    /// shadowMaxMultiplier.
    /// </summary>
    public class IndigoRynth : BasicRynth
    {
        float shadowMaxMultiplier = 1.5f;//should be more that 1, increase the max size of the shadow wave
       

        public IndigoRynth(Peldaro in_game, Vector3 in_position, Vector2 in_size)
           : base(in_game, in_position, in_size)
        {
            myDisplay.SpaceShipDisplay.Color = Color.Indigo;
            myCell.SetColor(Color.Indigo);
        }

        public override void ApplyBonus(SpaceShip spaceShipAttached)
        {
            base.ApplyBonus(spaceShipAttached);
            // RemoveBonus divides by the same multiplier, e.g. 10 becomes 15, then goes back to 10,
            // whatever order several indigo creatures are removed in.
            ShadowWeaponBasic.baseShadowPower *= shadowMaxMultiplier;
        }
        public override void PlayFreeSound()
        {
            if (SoundManager.IsDeployed)
                SoundManager.Get().PlayIndigoRynthFreeSound();
        }

      
        public override void RemoveBonus(SpaceShip spaceShipAttached)
        {
            base.RemoveBonus(spaceShipAttached);
            ShadowWeaponBasic.baseShadowPower /= shadowMaxMultiplier;
        }

    }

}
