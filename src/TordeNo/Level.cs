/*
 * Loads one level for a world and level number from gzip-compressed KML files, and holds its cell
 * grid, objects, enemies and cameras. loadLevel works in a fixed order: cell grid, navigation,
 * objects (sorted by type into objectList, enemyList and cameraList), the blocker sublist, the
 * optional .xtd file with floor heights and camera overrides, and finally the bounding rectangle
 * of occupied cells. The fixed-size arrays are filled from the front, and several loops stop at
 * the first null, so they rely on staying packed. Some steps read cells through g.level instead of
 * this instance, so they only affect this level if it is the one stored there.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using System.Linq;

namespace TordeNo
{
    public class Level
    {
        /// <summary>
        /// Has 1024 slots, filled front to back by addToObjectList, and the first null marks the
        /// end for precalculateSubobjectLists and getObjectsAt. When every slot is taken, further
        /// objects are silently dropped.
        /// </summary>
        public GameObject[] objectList = new GameObject[MaxObjects];
        /// <summary>
        /// Has 256 slots, filled from the front, and the first free slot receives each new enemy.
        /// sendMessageToEnemies and getNumChasingEnemies stop at the first null.
        /// </summary>
        public GenericEnemy[] enemyList = new GenericEnemy[MaxEnemies];
        /// <summary>
        /// Rebuilt by loadFromObjectList, which leaves at least one camera in it. It is kept out of
        /// XML serialization and is restored through getFromUnserializedObject.
        /// </summary>
        [XmlIgnoreAttribute]
        public List<StaticCamera> cameraList = new List<StaticCamera>();

        /// <summary>
        /// Has one slot more than objectList, so a null end marker still fits when every object is
        /// a blocker.
        /// </summary>
        [XmlIgnoreAttribute]
        public IBlocker[] blockingObjectList = new IBlocker[MaxObjects + 1];

        private const int MaxEnemies = 256;
        private const int MaxObjects = 1024;

        private int width;
        private int height;
        /// <summary>
        /// Flat row-major grid, where cell (x, y) sits at index x + y * width; for example, (3, 2)
        /// in a 64-wide level is index 131.
        /// </summary>
        Cell[] levelData;
        public Vector3 startPosition;
		public Direction4Ways startDirection;

        private Rectangle validGameZone; //area of the map rectangle that is a valid level

        /// <summary>
        /// Reset to zero by loadLevel. nCoconuts is incremented for Coin1 and for each of the four
        /// arrow types, and nEnemies for each enemy type.
        /// </summary>
        public int nCoconuts;
        public int nEnemies;
        public int nHostages;
        public int nSecrets;
        public bool hasInfinitePowerup;

        /// <summary>
        /// Starts as an empty 64x64 grid until loadLevel replaces the size and the cells.
        /// </summary>
        public Level()
        {
            width = 64;
            height = 64;
            levelData = new Cell[width * height];
        }

        #region serialization
        /// <summary>
        /// Reallocates the grid from the current width and height, so loadLevel must read those
        /// first. Missing x and y default to 0, and missing wall and floor default to -1. setCellAt
        /// drops cells outside the grid, and a later cell at the same coordinates replaces an
        /// earlier one.
        /// </summary>
        private void loadFromCellList(KMLTree cellList)
        {
            levelData = new Cell[width * height];
            var cellTrees = cellList.findAll("cell");
            foreach (KMLTree cell in cellTrees)
            {
                Cell parsedCell = new Cell();
                parsedCell.x = cell.getInt("x", 0);
                parsedCell.y = cell.getInt("y", 0);
                parsedCell.wallIndex = cell.getInt("wall", -1);
                parsedCell.floorIndex = cell.getInt("floor", -1);
                setCellAt(parsedCell.x, parsedCell.y, parsedCell);
            }
        }

        private MemoryStream openLevelFile(string subfn)
        {
            return FileIO.readContentFile(subfn);
        }

        /// <summary>
        /// Builds the paths from zero-padded numbers: world 1, level 5 gives "levels/01/005.zmp". A
        /// missing file throws, while an unparsable tree or a missing levelInfo, cellList or
        /// objList returns false, leaving whatever was already loaded.
        /// </summary>
        public bool loadLevel(int nWorld, int nLevel)
        {
            MemoryStream ms = null;
            string basefn = String.Format("levels/{0:00}/{1:000}.zmp", nWorld, nLevel);

			ms = openLevelFile(basefn);

			if (ms == null)
			{
				throw new Exception("File not found " + basefn);
			}

			ms = GZipTools.getDecompressedStream(ms, false);

			// The ID counters are reset before any object or enemy is created for this level.
			GameObject.nextObjectID = 0;
			GenericEnemy.nextEnemyID = 0;
            KMLTree root = KMLTree.createKMLTree(ms);
            if (root == null)
                return false;

            KMLTree levelInfo = root.getSubtree("levelInfo");
            if (levelInfo == null)
                return false;

			// Cleared before objectDispatcher increments them.
			nCoconuts = nEnemies = nSecrets = nHostages = 0;

            // Must be set before loadFromCellList, which sizes the grid from them.
            width = levelInfo.getInt("width", 64);
            height = levelInfo.getInt("height", 64);
            
            KMLTree cellListTree = levelInfo.getSubtree("cellList");
            if (cellListTree == null)
                return false;

            loadFromCellList(cellListTree);

            // Runs on the bare cell grid. Cell flags added later by FloorNoEnemyAllowed and
            // FloorNoPlayerAllowed objects are not yet present at this point.
            Navigation.calculateConnectedNodes(this);

            KMLTree objListTree = levelInfo.getSubtree("objList");
            if (objListTree == null)
                return false;

            loadFromObjectList(objListTree);
            // Must follow object loading, because it copies the blockers out of the freshly filled
            // objectList.
            precalculateSubobjectLists();

            // Runs after loadFromObjectList, because its camera entries modify the cameras that
            // the object list created.
            loadExtraData(nWorld, nLevel);
            computeValidGameZone();

            return true;
        }
        #endregion

        /// <summary>
        /// Stops at the first null object, which relies on objectList being packed from the front.
        /// It always writes a null after the last blocker as the end marker, so the list has one
        /// slot more than objectList.
        /// </summary>
        private void precalculateSubobjectLists()
        { //fills blockingObjectList with the blocking objects of objectList
            int blockerIndex = 0;
            // Covers an empty objectList: slot 0 is null straight away, so the blocker list reads
            // as empty.
            blockingObjectList[blockerIndex] = null;
            for (int i = 0; i < objectList.Length; i++)
            {
                if (objectList[i] == null)
                    return;
                if (objectList[i] is IBlocker)
                {
                    blockingObjectList[blockerIndex] = objectList[i] as IBlocker;
                    blockingObjectList[blockerIndex + 1] = null;
                    blockerIndex++;
                }
            }
        }

        /// <summary>
        /// Scans every grid slot and keeps the smallest and largest x and y of the cells present.
        /// -1 works as "unset" because setCellAt only stores non-negative coordinates. For example,
        /// cells at (2,3) and (5,7) give Rectangle(2, 3, 4, 5).
        /// </summary>
        private void computeValidGameZone()
        {
            int x;
            int y;
            int minX = -1;
            int maxX = -1;
            int minY = -1;
            int maxY = -1;

            for (y = 0; y < height; y++)
            {
                for (x = 0; x < width; x++)
                {
                    Cell relativeCell = getCellAt(x, y);
                    if (relativeCell != null)
                    {
                        if (minX == -1 || minX > relativeCell.x)
                        {
                            minX = relativeCell.x;
                        }
                        if (maxX == -1 || maxX < relativeCell.x)
                        {
                            maxX = relativeCell.x;
                        }
                        if (minY == -1 || minY > relativeCell.y)
                        {
                            minY = relativeCell.y;
                        }
                        if (maxY == -1 || maxY < relativeCell.y)
                        {
                            maxY = relativeCell.y;
                        }
                    }
                }
            }

            // With no cells at all, every bound stays -1, and the result is Rectangle(-1, -1, 1,
            // 1).
            validGameZone = new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
        }

        public Rectangle getGameZone()
        {
            return validGameZone;
        }

        /// <summary>
        /// Optional data: when the .xtd file is missing or fails to parse, the method returns
        /// quietly, and cameras keep the values set during object loading.
        /// </summary>
        private void loadExtraData(int nWorld, int nLevel)
        {
            MemoryStream ms = null;

            int cameraIndex = 0;
            string basefn = String.Format("levels/{0:00}/{1:000}.xtd", nWorld, nLevel);

			ms = openLevelFile(basefn);

			if (ms == null)
			{
				return;
			}

			ms = GZipTools.getDecompressedStream(ms, false);

            KMLTree root = KMLTree.createKMLTree(ms);

            if (root == null)
            {
                return;
            }

            // Reinterprets the raw bytes as 4-byte floats in place, so 4096 bytes become 1024
            // heights. Trailing bytes beyond a multiple of 4 are ignored.
            byte[] heightArrayInBytes = root.getBytes("floorData");
            float[] heightArray = new float[heightArrayInBytes.Length / 4];
            Buffer.BlockCopy(heightArrayInBytes, 0, heightArray, 0, heightArray.Length * 4);            
            FloorManager.setHeightArray(heightArray);

            var cameraTrees = root.findAll("camera");

            foreach (KMLTree cameraTree in cameraTrees)
            {
                // Camera entries apply by position to the cameras already in cameraList. Entries
                // beyond the number of cameras are ignored, and a missing attribute keeps the
                // camera's current value.
                if (cameraIndex >= cameraList.Count())
                    break;

                StaticCamera camera = cameraList[cameraIndex];
                camera.pitch = cameraTree.getFloat("pitch", camera.pitch);
                camera.yaw = cameraTree.getFloat("yaw", camera.yaw);
                camera.distanceToPlayer = cameraTree.getFloat("dst", camera.distanceToPlayer);
                // Recomputes the camera placement after pitch, yaw or distance change.
                camera.calculateDefaultPosition();

                cameraIndex++;
            }
        }

        private void clearObjectList()
        {
            for (int i = 0; i < objectList.Length; i++)
            {
                objectList[i] = null;
            }
        }

        /// <summary>
        /// Fills the first null slot, so an object is lost without notice when all 1024 slots are
        /// taken.
        /// </summary>
        public void addToObjectList(GameObject obj)
        {
            for (int i = 0; i < objectList.Length; i++)
            {
                if (objectList[i] == null)
                {
                    objectList[i] = obj;
                    break;
                }
            }
        }

        /// <summary>
        /// Clears objects, enemies and cameras, then dispatches each "obj" entry. An entry whose
        /// position does not split into exactly two parts on ';' is skipped, and a missing type
        /// becomes -1. It always returns true.
        /// </summary>
        private bool loadFromObjectList(KMLTree objectListTree)
        {
            clearObjectList();
            Array.Clear(enemyList, 0, enemyList.Length);
            cameraList.Clear();

            System.Collections.Generic.List<KMLTree> objectsTrees;
            int type;
            string positionString;
            string[] parts;
            Vector2 pos;
            bool visible;
            GenericEnemy addedEnemy;

            objectsTrees = objectListTree.findAll("obj");
            foreach (KMLTree objTree in objectsTrees)
            {
                type = objTree.getInt("type", -1);
                positionString = objTree.getString("position", "0;0");
                parts = positionString.Split(';');
                if (parts.Length != 2)
                    continue;

                // Unparsable coordinates fall back to 0.
                pos = new Vector2(Snippets.cpp.atof(parts[0], 0f), Snippets.cpp.atof(parts[1], 0f));
                visible = objTree.getBool("visible", false);
                
                objectDispatcher((GameObjectEnum)type, pos, visible, objTree, out addedEnemy);
            }

            // Guarantees at least one camera by adding a default one at the origin.
            if (cameraList.Count() <= 0)
            {
                StaticCamera camera = new StaticCamera();
                camera.gamePosition = new Vector2(0, 0);
                camera.calculateDefaultPosition();
                cameraList.Add(camera);
            }

            return true;
        }

        /// <summary>
        /// Expects "x;y". The input needs at least one ';', parts after the second are ignored, and
        /// an unparsable number becomes 0.
        /// </summary>
        public static Vector2 stringToVector2(string str)
        {
            string[] parts = str.Split(';');
            return new Vector2(Snippets.cpp.atof(parts[0], 0f), Snippets.cpp.atof(parts[1], 0f));
        }

        private bool isValidNearbyWall(Cell other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.wallIndex == -1)
                return false;

            return true;
        }

        /// <summary>
        /// Checks the neighbours in the order y-1, y+1, x-1, x+1 on g.level and returns the wall
        /// index of the first one that exists and has a wall. It returns 1 when none does.
        /// </summary>
        private int getNearbyWall(Cell cell)
        {
            Cell other;
            other = g.level.getCellAt(cell.x, cell.y - 1);
            if (isValidNearbyWall(other))
            {
                return other.wallIndex;
            }
            other = g.level.getCellAt(cell.x, cell.y + 1);
            if (isValidNearbyWall(other))
            {
                return other.wallIndex;
            }
            other = g.level.getCellAt(cell.x - 1, cell.y);
            if (isValidNearbyWall(other))
            {
                return other.wallIndex;
            }
            other = g.level.getCellAt(cell.x + 1, cell.y);
            if (isValidNearbyWall(other))
            {
                return other.wallIndex;
            }

            return 1;
        }

        /// <summary>
        /// Creates the object for one entry. The map's 2D (x, y) becomes the 3D position (x, 0, y).
        /// PlayerStart, StaticCamera and the two floor-flag types only change level state. Other
        /// objects get common setup and go to objectList, while enemies go to enemyList. addedEnemy
        /// receives the new enemy, or null.
        /// </summary>
        private void objectDispatcher(GameObjectEnum type, Vector2 _pos, bool visible, KMLTree tree, out GenericEnemy addedEnemy)
        {
            GameObject newGameObject = null;
            Cell currentCell = null;
            GenericEnemy newGenericEnemy = null;

            Vector3 pos = new Vector3(_pos.X, 0, _pos.Y);
            addedEnemy = null;

            switch (type)
            {
                case GameObjectEnum.PlayerStart:
                    startPosition = pos;
                    string startDirectionString = tree.getString("startDirection","Up");
					// A missing startDirection defaults to "Up".
					startDirection = (Direction4Ways)GTools.getEnumValueFromString(typeof(Direction4Ways), startDirectionString);
                    break;
                case GameObjectEnum.Coin1:
                    MoneyObject newCoco = new MoneyObject();
					newCoco.moneyPlus = 1;
                    nCoconuts++;
                    newGameObject = newCoco;
                    break;
                case GameObjectEnum.PinkCoconut:
                    newGameObject = new GenericPowerup();
                    break;
                case GameObjectEnum.InfinitePinkCoconut:
                    GenericPowerup infinitePowerup = new GenericPowerup();
                    infinitePowerup.infinite = true;
                    // Sets the flag on g.level, not necessarily on this instance.
                    g.level.hasInfinitePowerup = true;
                    newGameObject = infinitePowerup;
                    break;
                case GameObjectEnum.Zombie:
					string directionString = tree.getString("initial direction", "Up");

                    newGenericEnemy = new ZombieEnemy();
					newGenericEnemy.genericLoadWalkPath(tree);
                    newGenericEnemy.type = type;
                    newGenericEnemy.initialPosition = newGenericEnemy.position = new Position(pos);

                    nEnemies++;
                    break;
				case GameObjectEnum.WhiteGhost:
					directionString = tree.getString("initial direction", "Up");
					string scatterPositionString = tree.getString("scatter position", "-1;-1");
					
					// The default "-1;-1" gives (-1,-1), so it is kept as is. Only an explicit
					// "0;0" yields Vector2.Zero, which falls back to the ghost's own map position.
					Vector2 scatterPositionVector = stringToVector2(scatterPositionString);
					if (scatterPositionVector == Vector2.Zero)
						scatterPositionVector = _pos;

					newGenericEnemy = new GhostEnemy();
					newGenericEnemy.type = type;
					newGenericEnemy.initialPosition = newGenericEnemy.position = new Position(pos);
					newGenericEnemy.setDirection((Direction4Ways)GTools.getEnumValueFromString(typeof(Direction4Ways), directionString));
					// initialDirection is copied from direction after setDirection has applied the
					// parsed value.
					newGenericEnemy.initialDirection = newGenericEnemy.direction;

					GhostEnemy ghost = newGenericEnemy as GhostEnemy;

					ghost.scatterPosition = new Position(scatterPositionVector);
					nEnemies++;
					break;
                case GameObjectEnum.Orc:
					directionString = tree.getString("initial direction", "Up");

                    newGenericEnemy = new OrcEnemy();
                    newGenericEnemy.type = type;
                    newGenericEnemy.initialPosition = newGenericEnemy.position = new Position(pos);
					newGenericEnemy.setDirection((Direction4Ways)GTools.getEnumValueFromString(typeof(Direction4Ways), directionString));
					newGenericEnemy.initialDirection = newGenericEnemy.direction;

					nEnemies++;
                    break;
				case GameObjectEnum.Dragon:
					directionString = tree.getString("initial direction", "Up");

					newGenericEnemy = new DragonEnemy();
					newGenericEnemy.type = type;
					newGenericEnemy.initialPosition = newGenericEnemy.position = new Position(pos);
					newGenericEnemy.setDirection((Direction4Ways)GTools.getEnumValueFromString(typeof(Direction4Ways), directionString));
					newGenericEnemy.initialDirection = newGenericEnemy.direction;

					nEnemies++;
					break;
				case GameObjectEnum.Werewolf:
					directionString = tree.getString("initial direction", "Up");

					newGenericEnemy = new WerewolfEnemy();
					newGenericEnemy.type = type;
					newGenericEnemy.initialPosition = newGenericEnemy.position = new Position(pos);
					newGenericEnemy.setDirection((Direction4Ways)GTools.getEnumValueFromString(typeof(Direction4Ways), directionString));
					newGenericEnemy.initialDirection = newGenericEnemy.direction;

					nEnemies++;
					break;
                case GameObjectEnum.StaticCamera:
                    StaticCamera sc = new StaticCamera();
                    sc.gamePosition = pos.asVector2();
                    sc.calculateDefaultPosition();
                    cameraList.Add(sc);
                    break;
                case GameObjectEnum.SaloonDoor:
                    DoorObject door = new DoorObject();
                    newGameObject = door;

					directionString = tree.getString("renderDirection", "Up");
					door.renderDirection = (Direction4Ways)GTools.getEnumValueFromString(typeof(Direction4Ways), directionString);
                    // A door requires 1 coconut when the attribute is missing.
                    door.nCoconuts = tree.getInt("nCoconuts", 1);
                    break;
				case GameObjectEnum.FloorNoEnemyAllowed:
					// Flags the grid cell under the truncated position on g.level, so (3.7, 2.2)
					// marks cell (3, 2). Positions outside the grid do nothing.
					currentCell = g.level.getCellAt((int)_pos.X, (int)_pos.Y);
					if (currentCell != null)
					{
						currentCell.flags |= CellFlags.NoEnemyAllowed;
					}
					break;
				case GameObjectEnum.FloorNoPlayerAllowed:
					currentCell = g.level.getCellAt((int)_pos.X, (int)_pos.Y);
					if (currentCell != null)
					{
						currentCell.flags |= CellFlags.NoPlayerAllowed;
					}
					break;
				case GameObjectEnum.ArrowRight:
					Arrow newArrow = new Arrow();
					newArrow.directionChange = Direction4Ways.Right;
					newGameObject = newArrow;
					// Arrows add to nCoconuts in the same way as Coin1.
					nCoconuts++;
					break;
				case GameObjectEnum.ArrowLeft:
					newArrow = new Arrow();
					newArrow.directionChange = Direction4Ways.Left;
					newGameObject = newArrow;
					nCoconuts++;
					break;
				case GameObjectEnum.ArrowUp:
					newArrow = new Arrow();
					newArrow.directionChange = Direction4Ways.Up;
					newGameObject = newArrow;
					nCoconuts++;
					break;
				case GameObjectEnum.ArrowDown:
					newArrow = new Arrow();
					newArrow.directionChange = Direction4Ways.Down;
					newGameObject = newArrow;
					nCoconuts++;
					break;
				case GameObjectEnum.Freeze:
					GenericPowerup freezePowerup = new GenericPowerup();
					newGameObject = freezePowerup;
					break;
				default:
					Tools.int3();
					break;
            }

            // type must be set before setGraphic, which chooses the sprite from it.
            if (newGameObject != null)
            {
                newGameObject.type = type;
                newGameObject.position = new Position(pos);
                newGameObject.lastPosition = newGameObject.position;
                newGameObject.visible = visible;
                setGraphic(newGameObject);
                addToObjectList(newGameObject);
            }

            if (newGenericEnemy != null)
            {
                // If enemyList is full, the enemy is not stored but is still returned through
                // addedEnemy.
                newGenericEnemy.position = new Position(pos);
                newGenericEnemy.lastPosition = newGenericEnemy.position;
                addedEnemy = newGenericEnemy;
                for (int i = 0; i < enemyList.Length; i++)
                {
                    if (enemyList[i] == null)
                    {
                        enemyList[i] = newGenericEnemy;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Assigns the sprite and scale by type. null and types without a case are left untouched.
        /// A SaloonDoor must be a DoorObject, because the cast result is used directly.
        /// </summary>
        public void setGraphic(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            switch (go.type)
            {
                case GameObjectEnum.Coin1:
                    go.setStaticSpriteRectangle(IngameGfx.yellowCoconut);
                    go.scale = 1.6f;
                    break;
                case GameObjectEnum.PinkCoconut:
                    go.setStaticSpriteRectangle(IngameGfx.pinkCoconut);
                    go.scale = 0.75f;
                    break;
                case GameObjectEnum.InfinitePinkCoconut:
					go.setStaticSpriteRectangle(IngameGfx.pinkCoconut);
                    go.scale = 0.75f;
                    break;
                case GameObjectEnum.SaloonDoor:
                    DoorObject door = go as DoorObject;
                    door.model3D = g.model.saloonDoor;
                    // The door gets its own animation player on the shared model, starting on the
                    // CloseDoor animation.
                    door.anim = new DorrarenAnimationPlayer(door.model3D);
                    door.anim.setAnimation(Anim.CloseDoor);
                    break;
				case GameObjectEnum.ArrowRight:
					go.setStaticSpriteRectangle(IngameGfx.arrowRight);
					go.scale = 4f;
					break;
				case GameObjectEnum.ArrowLeft:
					go.setStaticSpriteRectangle(IngameGfx.arrowLeft);
					go.scale = 4f;
					break;
				case GameObjectEnum.ArrowUp:
					go.setStaticSpriteRectangle(IngameGfx.arrowUp);
					go.scale = 4f;
					break;
				case GameObjectEnum.ArrowDown:
					go.setStaticSpriteRectangle(IngameGfx.arrowDown);
					go.scale = 4f;
					break;
				case GameObjectEnum.Freeze:
					go.setStaticSpriteRectangle(IngameGfx.freeze);
					go.scale = 0.75f;
					break;
            }
        }

        /// <summary>
        /// Same first-free-slot rule as object loading: when all 256 slots are taken, the enemy is
        /// dropped.
        /// </summary>
        public void addToEnemyList(GenericEnemy enemy)
        {
            for (int i = 0; i < enemyList.Length; i++)
            {
                if (enemyList[i] == null)
                {
                    enemyList[i] = enemy;
                    break;
                }
            }
        }

        /// <summary>
        /// Visits the 3x3 block around the truncated position and marks each transparent cell in it
        /// as secret. Slots outside the grid or without a cell are skipped.
        /// </summary>
        private void setCellSecretsNearby(Vector2 pos)
        {
            int ix = (int)pos.X;
            int iy = (int)pos.Y;
            int _x, _y;

            for (_y = -1; _y <= 1; _y++)
            {
                for (_x = -1; _x <= 1; _x++)
                {
                    Cell cell = getCellAt(ix + _x, iy + _y);
                    if (cell != null)
                    {
                        if (cell.transparentCell)
                            cell.secretCell = true;
                    }
                }
            }
        }

		/// <summary>
		/// Linear search that skips nulls instead of stopping at them, so it also finds objects
		/// placed after a gap.
		/// </summary>
		private GameObject getObjectByID(int id)
		{
			if (objectList == null)
			{
				return null;
			}

			for (int i = 0; i < objectList.Length; i++)
			{
				if (objectList[i] != null && objectList[i].objectID == id)
				{
					return objectList[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Linear search over all 256 slots, skipping nulls.
		/// </summary>
		private GenericEnemy getEnemyByID(int id)
		{
			for (int i = 0; i < enemyList.Length; i++)
			{
				if (enemyList[i] != null && enemyList[i].enemyID == id)
				{
					return enemyList[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Skips nulls rather than stopping, so every stored enemy is reinitialized even if there
		/// are gaps.
		/// </summary>
		public void restartLevelEnemies()
		{
			foreach (GenericEnemy e in enemyList)
			{
				if (e != null)
				{
					e.initialize();
				}
			}
		}

		/// <summary>
		/// Stops at the first null, so an enemy stored after a gap gets no message.
		/// </summary>
		public void sendMessageToEnemies(GameMessage msg)
		{
			foreach (GenericEnemy e in enemyList)
			{
				if (e == null)
					break;

				e.sendMessage(msg);
			}
		}

		/// <summary>
		/// The loop ends at the first entry that is null or not an FSMTypeEnemy, so enemies after
		/// such an entry are not counted.
		/// </summary>
		public int getNumChasingEnemies()
		{
			int ret = 0;
			foreach (GenericEnemy e in enemyList)
			{
                FSMTypeEnemy fe = e as FSMTypeEnemy;
				if (fe == null)
					break;

				if (fe.isChasingPlayer())
					ret++;
			}

			return ret;
		}

		/// <summary>
		/// Matches objects by truncated position, so an object at (3.7, 2.1) is found for cell (3,
		/// 2). The returned list is shared and cleared by the next call, so callers must copy it if
		/// they need to keep it.
		/// </summary>
		public List<GameObject> getObjectsAt(int cellX, int cellZ)
		{
			_getObjectsAtSharedList.Clear();
			for (int i = 0; i < objectList.Count(); i++)
			{
				if (objectList[i] == null)
					break;

				Vector2 pos = objectList[i].position.getVector2();
				if ((int)pos.X == cellX && (int)pos.Y == cellZ)
				{
					_getObjectsAtSharedList.Add(objectList[i]);
				}
			}

			return _getObjectsAtSharedList;
		}

		/// <summary>
		/// The single list reused by every getObjectsAt call.
		/// </summary>
		private List<GameObject> _getObjectsAtSharedList = new List<GameObject>();

		/// <summary>
		/// Returns the first blocker whose truncated position lies in the cell. Each blocker is
		/// cast to GameObject to read its position.
		/// </summary>
		public IBlocker getBlockingObjectAt(int cellX, int cellZ)
		{
			for (int i = 0; i < blockingObjectList.Length; i++)
			{
				if (blockingObjectList[i] == null)
					return null;
				
				Vector2 pos = (blockingObjectList[i] as GameObject).position.getVector2();
				if ((int)pos.X == cellX && (int)pos.Y == cellZ)
				{
					return blockingObjectList[i];
				}
			}

			return null;
		}

        #region ZMap XML methods

        /// <summary>
        /// Returns null outside the grid and for slots where no cell was loaded.
        /// </summary>
        public Cell getCellAt(int x, int y)
        {
            if (x < 0 || x >= width)
            {
                return null;
            }
            if (y < 0 || y >= height)
            {
                return null;
            }
            return levelData[x + y * width];
        }

        /// <summary>
        /// Ignores null and out-of-range coordinates. It overwrites the cell's own x and y, so they
        /// always match its slot.
        /// </summary>
        public void setCellAt(int x, int y, Cell cell)
        {
			if (cell == null)
				return;

            if (x < 0 || x >= width)
            {
                return;
            }
            if (y < 0 || y >= height)
            {
                return;
            }
            cell.x = x;
            cell.y = y;
            levelData[x + y * width] = cell;
        }

        public int getWidth()
        {
            return width;
        }

        public int getHeight()
        {
            return height;
        }    
    
        #endregion

        /// <summary>
        /// Copies size, grid, blocker list, cameras and game zone. The arrays and list are shared
        /// with the other level rather than duplicated. Objects, enemies, start position and
        /// counters are not copied.
        /// </summary>
        public void getFromUnserializedObject(Level other)
        {
            this.width = other.width;
            this.height = other.height;
            this.levelData = other.levelData;
            this.blockingObjectList = other.blockingObjectList;
            this.cameraList = other.cameraList;
            this.validGameZone = other.validGameZone;
        }
    }
}
