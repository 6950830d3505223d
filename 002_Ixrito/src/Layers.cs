/*
 * Unity layer numbers kept as constants; each must stay within Unity's 0 to 31 layer range and
 * match the layer set up in the editor.
 */
using UnityEngine;

public class Layers
{
    public const int UI = 5;
    public const int BACKGROUND = 8;
    public const int PLANE = 9;    
    public const int MARKER = 10;
    public const int START = 11;
    public const int FINISH = 12;
    public const int SELECT_PLANE = 13;


    public const int UIRENDER = 14;
    public const int LOADING = 15;
    public const int PILOT = 16;
	public const int LEVEL_ITEMS = 20;
  

}
