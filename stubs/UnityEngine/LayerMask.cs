// Stand-in for Unity's LayerMask: the project's layers are Unity's built-in ones (0 to 5); a layer
// the game names that is not among them gets the next free user layer (from 8) the first time it
// is asked for, and keeps it.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!layers.TryGetValue(layerName, out layer))
            {
                layer = 8 + layers.Count - 5;
                layers[layerName] = layer;
            }
            return layer;
        }
    }
}
