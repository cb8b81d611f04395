/*
 * Maps each KeyBinding to the callback it should run, and on every Update hands each callback to
 * its binding, which decides from this frame's input whether to call it. Bindings are added one at
 * a time. They are removed singly or in bulk by the ID they were created with, so a screen can
 * drop all of its keys at once. Duplicates and failed removals are reported through
 * BaseGame.AddBanner rather than thrown.
 */
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework
{
    public class InputManager
    {
        /// <summary>
        /// Each binding maps to its callback. A binding whose callback is null stays in the table
        /// but never fires, because KeyBinding.Update returns at once on null.
        /// </summary>
        Dictionary<KeyBinding, Action> KeysAndAction = new Dictionary<KeyBinding, Action>();

        /// <summary>
        /// Set to skip every binding on the next Update (for the frame a screen opens, say); it
        /// clears itself.
        /// </summary>
        public bool SuspendKeysForFrame;

        public void ClearAllKeys()
        {
            KeysAndAction.Clear();
        }

        /// <summary>
        /// Looks only at each binding's key field. Mouse and pad bindings hold Keys.None, so asking
        /// about Keys.None returns true whenever any of them is registered.
        /// </summary>
        public bool IsKeyUsed(Keys key)
        {
            foreach (KeyBinding binding in KeysAndAction.Keys)
            {
                if (binding.key == key)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every binding added under the given id, such as all of one screen's keys.
        /// </summary>
        public void RemoveAllKeyActionsForID(int id)
        {
            // Matches are gathered first and removed afterwards, because removing from the
            // dictionary while enumerating its Keys would throw InvalidOperationException.
            List<KeyBinding> toRemove = new List<KeyBinding>();
            foreach (KeyBinding binding in KeysAndAction.Keys)
            {
                if (binding.ID == id)
                    toRemove.Add(binding);
            }
            foreach (KeyBinding binding in toRemove)
                KeysAndAction.Remove(binding);
        }
		
        public void AddKeyAction(KeyBinding key, Action action)
        {
            if (KeysAndAction.ContainsKey(key) == false)
            {
                // Adding null and then combining with += leaves exactly the given action stored,
                // since null combined with a delegate is that delegate.
                KeysAndAction.Add(key, null);
                KeysAndAction[key] += action;
            }
            else
            {
                BaseGame.AddBanner("Duplicate key action found for " + key.ToString());
            }
        }

        public void RemoveKeyAction(Keys key, Action action)
        {
            foreach (KeyValuePair<KeyBinding, Action> entry in KeysAndAction)
            {
                if ((entry.Key.key == key) && (entry.Value == action))
                {
                    // Returning straight after the removal ends the enumeration before the changed
                    // dictionary is read again, which would throw. Only the first match is
                    // removed.
                    KeysAndAction.Remove(entry.Key);
                    return;
                }
            }

            BaseGame.AddBanner("Couldn't find key to remove " + key.ToString() );
        }

        /// <summary>
        /// As above, for the entry added under the given id.
        /// </summary>
        public void RemoveKeyAction(int id, Keys key, Action action)
        {
            foreach (KeyValuePair<KeyBinding, Action> entry in KeysAndAction)
            {
                if ((entry.Key.ID == id) && (entry.Key.key == key) && (entry.Value == action))
                {
                    KeysAndAction.Remove(entry.Key);
                    return;
                }
            }

            BaseGame.AddBanner("Couldn't find key to remove " + key.ToString() );
        }

        public void Update()
        {
            if (SuspendKeysForFrame)
            {
                SuspendKeysForFrame = false;
                return;
            }
            foreach (KeyValuePair<KeyBinding, Action> entry in KeysAndAction)
            {
                entry.Key.Update(entry.Value);
            }
        }
        
        internal void DrawAllActions(BaseGame game)
        {
            // Debug listing with one line per binding at x 500, starting at y 30 and spaced 20
            // pixels apart, so the fourth binding lands at y 90.
            int ypos = 30;

            foreach (KeyValuePair<KeyBinding, Action> entry in KeysAndAction)
            {
                game.DrawOutlinedString(entry.Key.ToString() + " - " + entry.Value.Method.Name, new Microsoft.Xna.Framework.Vector2(500, ypos), Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Black);
                ypos += 20;
            }
        }
    }
}
