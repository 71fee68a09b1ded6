using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;


namespace TordeNo
{
    /// <summary>
    /// Grid search over cells, shared by all callers. The static buffers mean a second search
    /// overwrites the first one's results and its returned list.
    /// </summary>
    public static class Navigation
    {
        /// <summary>
        /// The open list holds at most 1024 cells per search, since entries are never compacted. A
        /// search reaching more than that throws IndexOutOfRange.
        /// </summary>
        static Cell[] searchList = new Cell[1024];
        static int nSearchableCells = 0;
        /// <summary>
        /// Each search takes a fresh id, so cells visited by earlier searches count as unvisited
        /// without having to clear the whole grid.
        /// </summary>
        static int uniqueSearchID = 1;
        static int searchID;
        static List<Cell> _reverseList = new List<Cell>();


        /// <summary>
        /// Afegeix la cella veina a la llista de connexions si existeix i no es paret
        /// </summary>
        static void addNeighbourToConnectionListIfValid(Level level, List<Cell> list, Cell cell, int x, int y)
        {
            //Nos aseguramos que la celda existe y no es pared
            Cell neighbour = level.getCellAt(x, y);
            if (neighbour == null)
                return;
            if (neighbour.isWall)
                return;

            //Guardamos que estas direcciones son possibles per aquest nodo
            list.Add(neighbour);
        }


        /// <summary>
        /// Amb aixo es calculen quines celles estan connectades.
        /// </summary>
        public static void calculateConnectedNodes(Level level)
        {
            int x, y;
            for (y = 0; y < level.getHeight(); y++)
            {
                for (x = 0; x < level.getWidth(); x++)
                {
                    Cell c = level.getCellAt(x, y);
                    // Cells without a non-wall neighbour keep whatever connections they already
                    // had, possibly null, which the search treats as a dead end.
                    if (c == null)
                        continue;
                    if (c.isWall)
                        continue;

                    List<Cell> connections = new List<Cell>();


                    //looking up, down, left, right
                    addNeighbourToConnectionListIfValid(level, connections, c, x + 0, y - 1);
                    addNeighbourToConnectionListIfValid(level, connections, c, x + 0, y + 1);
                    addNeighbourToConnectionListIfValid(level, connections, c, x - 1, y + 0);
                    addNeighbourToConnectionListIfValid(level, connections, c, x + 1, y + 0);

                    if (connections.Count() > 0)
                        c.connections = connections.ToArray();
                }
            }
        }

        /// <summary>
        /// This is a linear scan for the cheapest open entry. Removed entries are nulled rather
        /// than shifted, which keeps the indices stable. It returns -1 when the list is empty.
        /// </summary>
        static int getLowestLengthCell()
        {
            int lowestSoFar = -1;
            int lowestLengthSoFar = -1;

            for (int i = 0; i < nSearchableCells; i++)
            {
                if (searchList[i] != null)
                {
                    if (lowestSoFar == -1 || searchList[i].pathLenght < lowestLengthSoFar)
                    {
                        lowestSoFar = i;
                        lowestLengthSoFar = searchList[i].pathLenght;
                    }
                }
            }

            return lowestSoFar;
        }

        static List<Cell> buildInverseList(Cell lastCell)
        {
            // This reuses one shared list. The caller must copy it before the next search, or its
            // contents will change.
            List<Cell> ls = _reverseList;

            ls.Clear();

            while (lastCell != null)
            {
                ls.Add(lastCell);
                lastCell = lastCell.searchParent;
            }

            ls.Reverse();

            return ls;
        }


        public static List<Cell> getListOfFutureCells(int startX, int startY, Direction4Ways dir, int lookAheadDistance)
        {
            // -999 is a target no cell reaches, so the search just floods up to lookAheadDistance.
            // What remains in searchList is the frontier still open when the search stopped.
            findPathWithEarlyExit(startX, startY, -999, -999, dir, lookAheadDistance);

            List<Cell> ls = new List<Cell>();

            for (int i = 0; i < nSearchableCells; i++)
            {
                if (searchList[i] != null)
                {
                    // Only coordinates are copied into new Cell objects, so the caller gets no
                    // reference to live grid cells.
                    Cell c = new Cell();
                    c.x = searchList[i].x;
                    c.y = searchList[i].y;
                    ls.Add(c);
                }
            }
            return ls;
        }

        public static List<Cell> findPath(int startX, int startY, int endX, int endY, Direction4Ways initialDirection)
        {
            return findPathWithEarlyExit(startX, startY, endX, endY, initialDirection, -1);
        }

        static List<Cell> findPathWithEarlyExit(int startX, int startY, int endX, int endY, Direction4Ways initialDirection, int maxLength)
        {

            //Si ja som al desti, retornem una llista buida
            if (startX == endX && startY == endY)
                return new List<Cell>();

            // The id is taken before the start cell is looked up, so a failed lookup still uses
            // one up.
            searchID = uniqueSearchID++;

            //Celda que estem avaluant
            Cell evaluationCell;

            //Celda inicial
            Cell startCell = g.level.getCellAt(startX, startY);

            //Per saber si la celda'inicial s'existeix
            if (startCell == null)
                return null;

            nSearchableCells = 0;

            //Ho afegim a la llista de celdes buscavibles
            searchList[nSearchableCells++] = startCell;
            startCell.searchParent = null;
            startCell.searchID = searchID;
            startCell.pathLenght = 0;

            while (true)
            {
                //agafar la menys costosa
                int index = getLowestLengthCell();

                //s'ha acabat! No hi ha mÚs caselles
                if (index == -1)
                    return null;

                //el cami es massa llarg per a una exploraci¢ de detecci¢ de futur
                if (maxLength > 0 && searchList[index].pathLenght >= maxLength)
                    return null;

                //agafem la celda i la llevem de la llista de celdes buscavibles
                evaluationCell = searchList[index];
                searchList[index] = null;


                if (evaluationCell.connections != null)
                {
                    //avaluem nomes si es accessible
                    bool canBePassedByEnemies = ((evaluationCell.flags & CellFlags.NoEnemyAllowed) == 0);

                    if (canBePassedByEnemies)
                    {
                        foreach (Cell nb in evaluationCell.connections)
                        {
                            // Only from the start cell, the step straight back against the current
                            // heading is skipped, so enemies do not reverse on the spot.
                            if (evaluationCell.pathLenght == 0 && initialDirection != Direction4Ways.None)
                            {
                                int xdir = nb.x - evaluationCell.x;
                                int ydir = nb.y - evaluationCell.y;

                                Vector2 v = GTools.directionToVector(GTools.getInverseDirection(initialDirection));

                                if (v.X == xdir && v.Y == ydir)
                                {
                                    continue;
                                }
                            }

                            // The goal is accepted as soon as it is generated, before it is
                            // popped. With uniform step costs this is still a shortest path.
                            if (nb.x == endX && nb.y == endY)
                            {
                                nb.searchParent = evaluationCell;
                                return buildInverseList(nb);
                            }


                            //la casella existeix en la llista de celdes buscavibles
                            if (nb.searchID == searchID)
                            {
                                //pero si es mes curt que el que s'ha buscat fins ara, 
                                //ho actualitzem
                                if (nb.pathLenght > evaluationCell.pathLenght + 1)
                                {
                                    nb.searchParent = evaluationCell;
                                    nb.pathLenght = evaluationCell.pathLenght + 1;
                                }
                            }
                            else
                            {
                                //si no existeix, la posem en la llista de celdes buscavibles
                                searchList[nSearchableCells++] = nb;
                                //i li posem el nou pare
                                nb.searchParent = evaluationCell;
                                nb.searchID = searchID;
                                nb.pathLenght = evaluationCell.pathLenght + 1;
                            }

                        }
                    }
                }

            }
        }

    }
}
