using System;
using Microsoft.Xna.Framework.Input;

namespace JaltaBex
{
    /// <summary>
    /// Desktop keyboard: each frame's pressed keys are compared with the last frame's, and a key
    /// down or key up event is sent for each key that changed.
    /// </summary>
    public class JaltaBexKeyBoard : JaltaBexEventDispatcher
    {
        private static JaltaBexKeyBoard _current;

        private Keys[] lastKeys = new Keys[0];

        public static JaltaBexKeyBoard current
        {
            get
            {
                if (_current == null)
                {
                    _current = new JaltaBexKeyBoard();
                }
                return _current;
            }
        }

        public void updateKeyBoardState()
        {
            Keys[] keys = Keyboard.GetState().GetPressedKeys();
            foreach (Keys key in keys)
            {
                if (Array.IndexOf(lastKeys, key) < 0)
                {
                    dispatchEvent(JaltaBexKeyBoardEvent.KeyDown, key);
                }
            }
            foreach (Keys key in lastKeys)
            {
                if (Array.IndexOf(keys, key) < 0)
                {
                    dispatchEvent(JaltaBexKeyBoardEvent.KeyUp, key);
                }
            }
            lastKeys = keys;
        }
    }
}
