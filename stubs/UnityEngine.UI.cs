// Stand-in for Unity's UI library (UnityEngine.UI): the parts keep their state and nothing is drawn.
// A Text prints its object's name and its new text whenever the text changes, which is what a player
// would read on the screen.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set
            {
                if (value == _text) return;
                _text = value;
                Console.WriteLine("[" + name + "] " + (value ?? string.Empty).Replace("\n", " "));
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
    }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    public class Button : Behaviour
    {
        public SpriteState spriteState;
    }
}
