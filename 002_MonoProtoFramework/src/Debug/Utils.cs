/*
 * Declares a delegate type for methods taking no arguments and returning nothing.
 */
using System.Xml.Serialization;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MonoProtoFramework.Debug {
    public delegate void MenuCallbackHandler();
}
