/*
 * Holds one room's data for the physics. The horizontal span of Bounds decides which room an
 * object belongs to, and the solid objects in Stuff block movement for objects in any room.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MaskGame
{
    public class Room
    {
        public int index;
        public Vector2 Entrance;
        public Rectangle Bounds;
        public List<Rectangle> Terrain = new List<Rectangle>();
        public List<PhysicalObject> Stuff = new List<PhysicalObject>();
        // Added to and taken from Stuff once the objects have updated.
        public List<PhysicalObject> NewStuff = new List<PhysicalObject>();
        public List<PhysicalObject> RemovedStuff = new List<PhysicalObject>();
        public List<JuiceParticle> Particles = new List<JuiceParticle>();
    }
}
