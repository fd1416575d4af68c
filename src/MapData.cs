/*
 * Builds a random floor layout on a 10 by 10 grid of RoomData indexed [y, x] and assigns room
 * roles. The constructor loops as follows. It clears the grid and grows a cluster by adding rooms
 * next to existing ones. It links grid-adjacent rooms, checks connectivity with a flood fill, and
 * cuts some links while the layout stays connected. It then places Start and tries to attach a
 * Boss room, and any failed check discards the layout and starts over. Shop, Skill, Gun and an
 * optional Event room are then taken from the remaining Battle rooms. Neighbor slot 0 is up (y-1),
 * 1 is right, 2 is down and 3 is left.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class MapData
    {
        /// <summary>
        /// Null cells are empty. The parameterless constructor uses a 2 by 1 grid instead of size
        /// by size.
        /// </summary>
        public RoomData[,] rooms;

        public int roomNum;
        /// <summary>
        /// Every room created by MakeRoom, in creation order; all random picks draw from this list.
        /// It is set to null once the generating constructor finishes.
        /// </summary>
        List<RoomData> makedRooms;
        readonly int size = 10;

        /// <summary>
        /// Visited set for the flood fill, keyed by RoomData.GetKey. It must be empty before each
        /// connectivity check.
        /// </summary>
        Dictionary<int, bool> reached;
        /// <summary>
        /// Number of link-cutting attempts UnLinkNeighbors makes per layout.
        /// </summary>
        readonly int maxUnLink = 20;
        /// <summary>
        /// Maps a neighbor slot to the opposite side, for example 1 (right) to 3 (left), so a link
        /// can be cut or restored from both rooms.
        /// </summary>
        readonly int[] reverseNeighbors = { 2, 3, 0, 1 };

        /// <summary>
        /// Worked count: with battleRoomNum 4 and an event room, roomNum is 11. The seed room plus
        /// 9 generated rooms make 10, and SetBoss adds the 11th. After Start, PreBoss, Shop, Skill,
        /// Gun and Event are assigned, 4 rooms remain Battle.
        /// </summary>
        public MapData(int battleRoomNum, bool needEventRoom)
        {
            roomNum = battleRoomNum;
            roomNum += 6;

            if (needEventRoom)
            {
                roomNum += 1;
            }

            bool isBossSet = false;

            while (true)
            {
                ResetRoom();
                // The seed room's x and y each fall from 5 to 9, because integer Random.Range
                // excludes the upper bound.
                MakeRoom(Random.Range(5, size), Random.Range(5, size));
                // Minus 2 because the seed room already exists and SetBoss adds one more, so the
                // total ends at roomNum.
                GenerateRecursive(roomNum - 2);
                SetNeighbor();

                // A failed check restarts the whole layout rather than repairing it.
                if (!IsAllRoomConnected(reached))
                {
                    Debug.Log("NOT CONNECTED");
                    continue;
                }

                // Passes the same dictionary, which UnLinkNeighbors clears before each of its own
                // checks.
                UnLinkNeighbors(reached);
                RoomData start = SetStart();
                // Start must be placed first because SetBoss measures distance from it. A false
                // result means no room was far enough, so the loop regenerates.
                isBossSet = SetBoss(start);

                if (isBossSet)
                {
                    break;
                }
                continue;
            }
            // These run only after the boss is placed, and each one takes a room still of type
            // Battle (unassigned). So they never reuse Start, PreBoss or Boss.
            SetShop();
            SetSkill();
            SetGun();
            if (needEventRoom)
            {
                SetEvent();
            }

            reached = null;
            makedRooms = null;
        }

        /// <summary>
        /// Builds a fixed two-room map with Start at row 1 below Boss at row 0, linked through
        /// slots 0 and 2. The reached dictionary is not created here.
        /// </summary>
        public MapData()
        {
            roomNum = 2;
            rooms = new RoomData[2, 1];
            makedRooms = new List<RoomData>(roomNum);


            MakeRoom(0, 1);
            MakeRoom(0, 0);

            rooms[1, 0].type = RoomType.Start;
            rooms[0, 0].type = RoomType.Boss;

            rooms[0, 0].neighbors[2] = rooms[1, 0];
            rooms[1, 0].neighbors[0] = rooms[0, 0];
        }

        /// <summary>
        /// Reuses the grid, room list and visited dictionary across retries, clearing them rather
        /// than reallocating.
        /// </summary>
        void ResetRoom()
        {
            if (rooms == null)
            {
                rooms = new RoomData[size, size];
            }
            else
            {
                System.Array.Clear(rooms, 0, rooms.Length);
            }

            if (makedRooms == null)
            {
                makedRooms = new List<RoomData>(roomNum);
            }
            else
            {
                makedRooms.Clear();
            }

            if (reached == null)
            {
                reached = new Dictionary<int, bool>(roomNum);
            }
            else
            {
                reached.Clear();
            }
        }

        /// <summary>
        /// Adds num rooms, each on an empty in-bounds cell next to a random existing room, so the
        /// cluster stays edge-connected. The direction draw repeats until it finds such a cell, and
        /// the recursion depth equals num.
        /// </summary>
        void GenerateRecursive(int num)
        {
            int x, y;
            do
            {
                RoomData randomRoom = PickRandom();

                x = randomRoom.x;
                y = randomRoom.y;

                int d = Random.Range(0, 4);
                if (d == 0)
                {
                    x++;
                }
                else if (d == 1)
                {
                    x--;
                }
                else if (d == 2)
                {
                    y++;
                }
                else
                {
                    y--;
                }
            }
            while (x < 0 || x >= size || y < 0 || y >= size || rooms[y, x] != null);

            MakeRoom(x, y);
            num--;
            if (num != 0)
            {
                GenerateRecursive(num);
            }
        }


        /// <summary>
        /// Links every pair of orthogonally adjacent rooms in both directions, using i as row (y)
        /// and j as column (x). It must run after generation and before the connectivity check.
        /// </summary>
        void SetNeighbor()
        {
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    if (rooms[i, j] == null)
                    {
                        continue;
                    }

                    if (i > 0 && rooms[i - 1, j] != null)
                    {
                        rooms[i, j].neighbors[0] = rooms[i - 1, j];
                    }
                    if (j < size - 1 && rooms[i, j + 1] != null)
                    {
                        rooms[i, j].neighbors[1] = rooms[i, j + 1];
                    }
                    if (i < size - 1 && rooms[i + 1, j] != null)
                    {
                        rooms[i, j].neighbors[2] = rooms[i + 1, j];
                    }
                    if (j > 0 && rooms[i, j - 1] != null)
                    {
                        rooms[i, j].neighbors[3] = rooms[i, j - 1];
                    }

                }
            }
        }

        /// <summary>
        /// Makes up to maxUnLink attempts to cut a random link, skipping any cut that would leave
        /// either room with no link. If a cut disconnects the map, the link is restored in both
        /// rooms and the loop stops, so no later cuts are tried.
        /// </summary>
        void UnLinkNeighbors(Dictionary<int, bool> reached)
        {
            for (int i = 0; i < maxUnLink; i++)
            {
                // Clears the visited set so each check starts a fresh flood fill.
                reached.Clear();
                RoomData room = PickRandom();

                if (room.GetNeighborCount() == 1)
                {
                    continue;
                }

                int rid = room.GetRandomNeighborIndex();

                if (room.neighbors[rid].GetNeighborCount() == 1)
                {
                    continue;
                }


                RoomData neighbor = room.neighbors[rid];

                // Cuts the link on the neighbor's side through the opposite slot, then on this
                // room's side.
                neighbor.neighbors[reverseNeighbors[rid]] = null;
                room.neighbors[rid] = null;

                if (!IsAllRoomConnected(reached))
                {
                    room.neighbors[rid] = neighbor;
                    neighbor.neighbors[reverseNeighbors[rid]] = room;
                    break;
                }
            }
        }


        RoomData SetStart()
        {
            RoomData start = PickRandom();
            start.type = RoomType.Start;
            return start;
        }

        /// <summary>
        /// Scans rows 1 to size-1 for rooms whose cell above is empty and keeps the one farthest
        /// from start by Manhattan distance; ties keep the first found in row-major order. That
        /// room becomes PreBoss, and a new Boss room is created above it. Returns false when no
        /// candidate reaches Consts.minBossRoomDistance.
        /// </summary>
        bool SetBoss(RoomData start)
        {
            RoomData isolated = null;
            int distance = 0;

            for (int j = 1; j < size; j++)
            {
                for (int i = 0; i < size; i++)
                {
                    if (rooms[j, i] != null && rooms[j - 1, i] == null)
                    {
                        // Example: start at (7,8) and a candidate at (3,5) give 4 + 3 = 7. Only
                        // strictly larger distances replace the initial 0, and Start's own
                        // distance is 0, so PreBoss is never the Start room.
                        int tempDistance = Mathf.Abs(start.x - i) + Mathf.Abs(start.y - j);

                        if (distance < tempDistance)
                        {
                            distance = tempDistance;
                            isolated = rooms[j, i];
                        }
                    }
                }
            }

            if (isolated == null || distance < Consts.minBossRoomDistance)
            {
                return false;
            }

            isolated.type = RoomType.PreBoss;
            RoomData boss = MakeRoom(isolated.x, isolated.y - 1);
            boss.type = RoomType.Boss;

            // Boss is made after SetNeighbor ran, so these two links are its only ones, even if
            // other rooms border its cell.
            isolated.neighbors[0] = boss;
            boss.neighbors[2] = isolated;

            return true;
        }

        /// <summary>
        /// Stores at [y, x] to match the grid's row-major layout.
        /// </summary>
        RoomData MakeRoom(int x, int y)
        {
            rooms[y, x] = new RoomData(x, y);
            makedRooms.Add(rooms[y, x]);
            return rooms[y, x];
        }

        /// <summary>
        /// Redraws until the chosen Battle room is not linked to Start.
        /// </summary>
        void SetShop()
        {
            RoomData shop;
            do
            {
                shop = PickRandomEmptyRoom();
            }
            while (IsNeighorStart(shop));

            shop.type = RoomType.Shop;
        }

        /// <summary>
        /// Takes any remaining Battle room, with no adjacency rule, unlike SetShop.
        /// </summary>
        void SetSkill()
        {
            PickRandomEmptyRoom().type = RoomType.Skill;
        }

        void SetGun()
        {
            PickRandomEmptyRoom().type = RoomType.Gun;
        }

        void SetEvent()
        {
            RoomData eventRoom;
            do
            {
                eventRoom = PickRandomEmptyRoom();
            }
            while (IsNeighorStart(eventRoom));

            eventRoom.type = RoomType.Event;
        }

        /// <summary>
        /// Checks neighbor links, not grid adjacency, so a room beside Start whose link was cut
        /// counts as not adjacent.
        /// </summary>
        bool IsNeighorStart(RoomData d)
        {
            foreach (var item in d.neighbors)
            {
                if (item == null)
                {
                    continue;
                }
                if (item.type == RoomType.Start) return true;
            }
            return false;
        }

        /// <summary>
        /// Scans the grid row by row and returns the first Start room. It logs an error and returns
        /// null if there is none.
        /// </summary>
        public RoomData GetStart()
        {
            foreach (var item in rooms)
            {
                if (item == null)
                {
                    continue;
                }
                if (item.type == RoomType.Start)
                {
                    return item;
                }
            }

            Debug.LogError("NO START");
            return null;
        }



        RoomData PickRandom()
        {
            return makedRooms.PickRandom();
        }

        /// <summary>
        /// Loops until it draws a room still of type Battle (unassigned), so at least one must remain.
        /// </summary>
        RoomData PickRandomEmptyRoom()
        {
            RoomData d;
            do
            {
                d = PickRandom();
            }
            while (d.type != RoomType.Battle);
            return d;
        }

        /// <summary>
        /// Flood-fills from a random room and reports whether every non-null grid room was reached.
        /// It only adds to reached, so the caller must pass it empty.
        /// </summary>
        bool IsAllRoomConnected(Dictionary<int, bool> reached)
        {
            RoomData startRoom = PickRandom();

            FindIsolatedRoomRecursive(reached, startRoom);

            foreach (var item in rooms)
            {
                if (item == null)
                {
                    continue;
                }
                if (!reached.ContainsKey(item.GetKey()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Depth-first marking through neighbor links. A room already in the dictionary is not
        /// visited again.
        /// </summary>
        void FindIsolatedRoomRecursive(Dictionary<int, bool> reached, RoomData room)
        {
            reached[room.GetKey()] = true;

            foreach (var neighbor in room.neighbors)
            {
                if (neighbor == null || reached.ContainsKey(neighbor.GetKey()))
                {
                    continue;
                }

                FindIsolatedRoomRecursive(reached, neighbor);
            }
        }
    }

    /// <summary>
    /// One map cell: its position, role, spawned StageRoom, an entered flag and four neighbor
    /// slots.
    /// </summary>
    public class RoomData
    {
        public StageRoom instance;
        public RoomType type;
        public bool isEntered;

        public int x;
        public int y;
        public RoomData[] neighbors = new RoomData[4];

        public RoomData(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Places this room at (5,5) with a single neighbor below it at (5,6), in slot 2.
        /// </summary>
        public RoomData(BossRoom room) 
        {
            instance = room;
            x = 5;
            y = 5;
            neighbors[2] = new RoomData(5, 6);
        }

        /// <summary>
        /// Places this room at (5,5) with one neighbor: on the left at (4,5) for even stage
        /// numbers, or on the right at (6,5) for odd ones.
        /// </summary>
        public RoomData(ControlAreaBattleRoom room)
        {
            instance = room;
            x = 5;
            y = 5;
            if (GameManager.Inst.StageNo % 2 == 0)
            {
                neighbors[3] = new RoomData(4, 5); //left
            }
            else
            {
                neighbors[1] = new RoomData(6, 5);
            }
        }

        /// <summary>
        /// Returns the slot on this room's side that faces from. It tests up, right and down in
        /// that order and otherwise returns left. Example: this at (5,5) and from at (6,5) gives 1.
        /// </summary>
        public int From(RoomData from)
        {
            if (from.y < y)
            {
                return 0;
            }
            else if (from.x > x)
            {
                return 1;
            }
            else if (from.y > y)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        /// <summary>
        /// True when this room or any linked neighbor has been entered.
        /// </summary>
        public bool IsNeighborEntered()
        {
            if (isEntered)
            {
                return true;
            }

            foreach (var item in neighbors)
            {
                if (item == null)
                {
                    continue;
                }
                if (item.isEntered)
                {
                    return true;
                }
            }

            return false;
        }

        public int GetNeighborCount()
        {
            int count = 0;
            foreach (var n in neighbors)
            {
                if (n != null)
                {
                    count += 1;
                }
            }
            return count;
        }

        /// <summary>
        /// Redraws until it hits a filled slot, so the room must have at least one neighbor.
        /// </summary>
        public int GetRandomNeighborIndex()
        {
            int ind;
            do
            {
                ind = Random.Range(0, 4);
            }
            while (neighbors[ind] == null);
            return ind;
        }

        /// <summary>
        /// Returns the lowest filled slot, or -1 when the room has no neighbors.
        /// </summary>
        public int GetActiveNeighborIndex()
        {
            for (int i = 0; i < neighbors.Length; i++)
            {
                if (neighbors[i] != null)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Example: (3,7) gives 307. Keys stay unique while y is below 100, which the 10 by 10 grid
        /// ensures.
        /// </summary>
        public int GetKey()
        {
            return x * 100 + y;
        }

    }
}
