/*
 * Declares an empty Weapon type whose only member is a parameterless constructor that does
 * nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Maximinus;


namespace Missile_Escape___x86
{
    class Weapon
    {
        public Weapon ()
        {
           
        }

    }
}
