using System;
#if IOS || ANDROID

#else
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Tools;

using Peldaro.Gameplay;
using Peldaro.Ennemies;
#endif


namespace Peldaro.Gameplay.Rynth
{
    public class GreenRynth : BasicRynth
    {
        private float lifeMultiplier = 1.30f;
        public GreenRynth(Peldaro in_game, Vector3 in_position, Vector2 in_size)
            : base(in_game, in_position, in_size)
        {
            myDisplay.SpaceShipDisplay.Color = Color.Green;
            myCell.SetColor(Color.Green);
        }

        public override void ApplyBonus(SpaceShip spaceShipAttached)
        {
            base.ApplyBonus(spaceShipAttached);
            spaceShipAttached.MaxLife *= lifeMultiplier;
        }
        public override void PlayFreeSound()
        {
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().PlayGreenRynthFreeSound();
            }
        }
        public override void RemoveBonus(SpaceShip spaceShipAttached)
        {
            base.RemoveBonus(spaceShipAttached);

            spaceShipAttached.MaxLife /= lifeMultiplier;
            spaceShipAttached.Life = Math.Min(spaceShipAttached.Life, spaceShipAttached.MaxLife);
        }
    }
}
