using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace TordeNo
{
    /// <summary>
    /// Grid position: a target cell plus an offset from that cell's centre, in cells. World
    /// coordinates are cell + offset + 0.5.
    /// </summary>
    public struct Position
    {

        /// <summary>
        /// La casella "in qüestio"
        /// </summary>
        public int cellX;
        public int cellZ;

        /// <summary>
        /// el desplaçament respecte del centre de la casella
        /// </summary>
        public float offsetX;
        public float offsetZ;


        public float Y; //referent al terra

        //cert quan s'ha arribat a la seguent casella
        public bool crossedBoundary;

        public Direction4Ways direction;


        //rotacio actual, que gira poc a poc cap a la direccio de moviment
        public float currentRotation;

        #region "constructors"
        public Position(Vector3 pos)
        {

            cellX = cellZ = 0;
            offsetX = offsetZ = Y = 0;
            crossedBoundary = false;
            // direction is set before setPosition because a struct constructor must assign every
            // field before calling a method.
            direction = Direction4Ways.Up;
            currentRotation = GTools.directionToRotation(direction);


            setPosition(pos);
        }

        public Position(Vector2 pos)
        {
            cellX = cellZ = 0;
            offsetX = offsetZ = Y = 0;

            crossedBoundary = false;
            direction = Direction4Ways.Up;
            currentRotation = GTools.directionToRotation(direction);


            setPosition(new Vector3(pos.X, 0, pos.Y));
        }
        #endregion

        #region "methods"

        /// <summary>
        /// Retorna la posicio en el mon (centre de la casella mes el desplaçament)
        /// </summary>
        /// <returns></returns>
        public Vector3 getVector3()
        {
            return new Vector3(cellX + offsetX + 0.5f, Y, cellZ + offsetZ + 0.5f);
        }

        /// <summary>
        /// A partir de la posicio, segons la XZ
        /// </summary>
        public Vector2 getVector2()
        {
            return new Vector2(cellX + offsetX + 0.5f, cellZ + offsetZ + 0.5f);
        }


        /// <summary>
        /// Calcula la casella i el desplaçament a partir del vector
        /// </summary>
        /// <param name="pos"></param>
        public void setPosition(Vector3 pos)
        {
            // This truncates toward zero instead of flooring. For pos.X = 3.2 it gives cell 2 and
            // offset +0.7. Below 0.5 the cell is 0 and the offset is negative.
            cellX = ((int)(pos.X - 0.5f));
            offsetX = pos.X - cellX - 0.5f;

            cellZ = ((int)(pos.Z - 0.5f));
            offsetZ = pos.Z - cellZ - 0.5f;

            Y = pos.Y;
            crossedBoundary = false;


        }
        #endregion

        /// <summary>
        /// Calcula si el gir es a la dreta
        /// </summary>
        /// <returns></returns>
        bool mustRotateRight(float rot, float tgtRot)
        {
            bool turnRightWhenMeet = false;

            rot = MathHelper.ToDegrees(rot);
            tgtRot = MathHelper.ToDegrees(tgtRot);
            // A positive difference means turning clockwise by decreasing the angle. Beyond ±180°
            // the short way is the other side. For example, 350° against 10° gives 340, so the
            // turn goes the other way.
            float deg = (rot) - (tgtRot);
            if (deg > 0)
            {
                turnRightWhenMeet = true;
            }
            else
            {
                turnRightWhenMeet = false;
            }

            //si la diferencia passa de mitja volta, girem per l'altre costat
            if (deg > 180 || deg < -180)
            {
                turnRightWhenMeet = !turnRightWhenMeet;
            }

            return turnRightWhenMeet;
        }

        /// <summary>
        /// A single wrap only corrects angles within one turn of [0, 2π).
        /// </summary>
        float normalizeAngle(float angle)
        {
            //fem que tota la volta estiga entre [0;2PI)
            if (angle < 0)
                angle += MathHelper.TwoPi;
            if (angle >= MathHelper.TwoPi)
                angle -= MathHelper.TwoPi;

            return angle;
        }

        /// <summary>
        /// Avanza el vector de position una direccio de moviment a determinada velocitat
        /// </summary>
        public void advance(Direction4Ways dir, ISpeedControl speedObject)
        {
            // This is cleared every call, so it is true only on the frame the centre is crossed.
            crossedBoundary = false;

            //calculem la rotacio segons el direccionador
            float targetRotation = GTools.directionToRotation(dir);

            //Esta rotant pendent de que arriibem on volem
            if (targetRotation != currentRotation)
            {
                //a quina velocitat girara...
                float turnStep = g.tordeNoTime.secondsThisFrame * speedObject.getSpeed(true);

                if (mustRotateRight(currentRotation, targetRotation))
                {
                    currentRotation = normalizeAngle(currentRotation - turnStep);

                    //Si quan afegim gir a dreta no cal girar a dreta es que ja haviem arribat
                    if (!mustRotateRight(currentRotation, targetRotation))
                    {
                        currentRotation = targetRotation;
                        return;
                    }
                }
                else
                {
                    currentRotation = normalizeAngle(currentRotation + turnStep);

                    //Si ara cal girar a dreta es que ja haviem arribat
                    if (mustRotateRight(currentRotation, targetRotation))
                    {
                        currentRotation = targetRotation;
                    }
                }
                return;

            }

            //DISTANCIA I VELOCITAT
            float moveStep = g.tordeNoTime.secondsThisFrame * speedObject.getSpeed(false);

            moveStep *= g.partida.speedMultiplier;


            //en direccions esquerra i dreta es va mes lent
            if (dir == Direction4Ways.Left || dir == Direction4Ways.Right)
            {
                // Horizontal moves go at 88% speed, for example 4.5 × 0.88 ≈ 3.96 cells per
                // second.
                moveStep *= g.HorizontalSpeedMultiplier;
            }

            switch (dir)
            {
                case Direction4Ways.Up:
                    offsetZ -= moveStep;
                    // A crossing is the sign flip of the offset toward the target centre. The
                    // overshoot is kept, not clamped.
                    if (offsetZ < 0)
                    {
                        crossedBoundary = true;
                        return;
                    }
                    break;
                case Direction4Ways.Down:
                    offsetZ += moveStep;
                    if (offsetZ > 0)
                    {
                        crossedBoundary = true;
                        return;
                    }
                    break;
                case Direction4Ways.Left:
                    offsetX -= moveStep;
                    if (offsetX < 0)
                    {
                        crossedBoundary = true;
                        return;
                    }
                    break;
                case Direction4Ways.Right:
                    offsetX += moveStep;
                    if (offsetX > 0)
                    {
                        crossedBoundary = true;
                        return;
                    }
                    break;
            }
        }

        /// <summary>
        /// Estableix la casella desti, mantenint la posicio en el mon
        /// </summary>
        public void setNewTarget(int x, int z)
        {
            // The world position stays the same. For example, cell 2 with offset −0.1, retargeted
            // to cell 3, gives offset −1.1.
            offsetX -= (x - cellX);
            offsetZ -= (z - cellZ);
            cellX = x;
            cellZ = z;
        }

        /// <summary>
        /// Resetea els offsets de posicio
        /// </summary>
        public void clearOffsets()
        {
            offsetX = 0;
            offsetZ = 0;
        }

        /// <summary>
        /// Devuelve la distancia Manhattan entre las casillas de las dos posiciones.
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public int getManhattanDistanceTo(Position pos)
        {
            return Math.Abs(pos.cellX - cellX) + Math.Abs(pos.cellZ - cellZ);
        }

    }
}
