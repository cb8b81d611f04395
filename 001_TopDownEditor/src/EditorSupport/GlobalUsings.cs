// The editors and UI write the framework's GUI namespace as plain GUI (GUI.TextAlignment,
// GUI.GUIControlCollection) from inside the game's namespaces.
global using GUI = MonoProtoFramework.GUI;
