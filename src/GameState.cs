/// <summary>
/// The screens the game moves between; UserInterface.enums holds one.
/// </summary>
public enum GameState { Menu, Select, Match, Finished }
