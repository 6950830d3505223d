/*
 * Builds one debug cube per level cell on a grid centred on a root position, then redraws flags
 * from each cell's bits every frame. Drawing waits until SetLevel has stored both the level and
 * its cubes.
 */
namespace SkyWriter
{
	using UnityEngine;

	public class DebugGrid : MonoBehaviour
	{
		[SerializeField]
		private DebugCube _debugCubePrefab;

		private float x;
		private float y;
		DebugCube[] _debugLevel;
		int[] _level;

		public void SetLevel(int[] level, int width, int height, float tileSize, Vector3 rootpos)
		{
			// Bottom-left cell origin: with root x 10, tileSize 2 and width 4, x = 10 - 2*4/2 = 6.
			x = rootpos.x - tileSize * width / 2;
			y = rootpos.y - tileSize * height / 2;

			// A null level keeps the previous cubes and level; a new one replaces them.
			if(level != null)
			{
				if (_debugLevel != null)
				{
					foreach (DebugCube cube in _debugLevel)
					{
						Destroy(cube.gameObject);
					}
				}
				_level = level;
				int count = level.Length;
				_debugLevel = new DebugCube[count];

				for (int i = 0; i < count; ++i)
				{
					_debugLevel[i] = Instantiate(_debugCubePrefab, transform);
					// Cells run row by row: with width 4, i = 6 lands at column 2, row 1.
					_debugLevel[i].transform.position = new Vector3(x + i % width * tileSize, y + i / width * tileSize, 0);

					// start marker
					if (0 != (level[i] & 0x02))
					{
						_debugLevel[i].Mark(true);
					}
				}
			}
		}

		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{
			DebugDraw();
		}

		void DebugDraw()
		{
			if (null != _level && null != _debugLevel)
			{
				int count = _level.Length;
				for (int i = 0; i < count; ++i)
				{
					// Bit 0x01 triggers Point each frame, and bit 0x02 reapplies the start mark.
					if (0 != (_level[i] & 0x01))
					{
						_debugLevel[i].Point();
					}
					if (0 != (_level[i] & 0x02))
					{
						_debugLevel[i].Mark(true);
					}
				}
			}
		}
	}
}
