/*
 * Drives the player on the level grid. update stores the latest pressed direction as the desired
 * one and, while the player lives and the level runs, starts or continues movement. position holds
 * a cell plus an offset from that cell's centre: setNewTarget moves the cell ahead while keeping
 * the world point, and Position.advance walks the offset back toward zero until crossedBoundary is
 * set. At each crossing advancePlayer picks the next direction, giving a forced direction
 * priority, and checkLateTurn lets a slightly late turn still happen. render draws the model, runs
 * the death shrink and emits walking smoke.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;

namespace TordeNo
{
	public class Player : IngameLiveThing,ISpeedControl
	{
		/// <summary>
		/// currentDirection is the direction actually being walked (None when standing), while
		/// desiredDirection is queued input that is cleared once it becomes currentDirection.
		/// </summary>
		public Direction4Ways currentDirection = Direction4Ways.None;
        private Direction4Ways desiredDirection = Direction4Ways.None;

        public PlayerFSM status; //alive, waiting, dying, dead ...

        [System.Xml.Serialization.XmlIgnore]
        public DorrarenAnimationPlayer anim;
        public float deadScale;

        float deadRotation;

        /// <summary>
        /// forcedDirection overrides input at boundaries while forcedDirectionBoundaryCounter is
        /// above zero; each boundary crossing lowers the counter.
        /// </summary>
        Direction4Ways forcedDirection = Direction4Ways.None;
        int forcedDirectionBoundaryCounter = 0;

        DorrarenModel.ShaderSetupCallback shaderSetupCallback;

        public void initialize()
        {
            setPlayerModel();

            // Puts the player at the world origin, standing, with one hit point and the death spin
            // and shrink undone.
            desiredDirection = currentDirection = forcedDirection = Direction4Ways.None;
            position = new Position(Vector3.Zero);
            position.direction = Direction4Ways.None;

            hp = 1;
            deadRotation = 0;
            deadScale = 1;
            forcedDirectionBoundaryCounter = 0;

            // The callback is handed to anim.render every frame to set the lights and the power-up
            // tint.
            shaderSetupCallback = sonicEffectSetup_dontCallDirectly;

            status = PlayerFSM.Waiting;
        }

        public void setPlayerModel()
        {
            switch (g.cfg.selectedAnimal)
            {
                case PlayerType.Cat:
                    anim = new DorrarenAnimationPlayer(g.model.cat);
                    break;
                case PlayerType.Rooster:
                    anim = new DorrarenAnimationPlayer(g.model.rooster);
                    break;
                case PlayerType.Pig:
                    anim = new DorrarenAnimationPlayer(g.model.pig);
                    break;
                // Any other selection uses the cow model.
                default:
                    //cow
                    anim = new DorrarenAnimationPlayer(g.model.cow);
                    break;
            }


            anim.setAnimation(Anim.Wait);
        }

        /// <summary>
        /// Position.advance uses getSpeed(true) as radians turned per second and getSpeed(false) as
        /// cells moved per second before its multipliers. At 1/60 s per frame that is 0.55 rad or
        /// 0.075 cells.
        /// </summary>
        public float getSpeed(bool turnSpeed)
        {
            if (turnSpeed)
            {
                return 33f;
            }
            else
            {
                return 4.5f;
            }
        }

        public void setHeight(float val)
        {
            position.Y = val;
        }

        public void forceDirectionUntilNextBoundary(Direction4Ways fdir)
        {
            forcedDirection = fdir;
            // A counter of 2 makes the forced direction decide only the next boundary. The first
            // crossing lowers it to 1 and still uses forcedDirection; the second lowers it to 0
            // and clears it before choosing.
            forcedDirectionBoundaryCounter = 2;
        }

        void advancePlayer()
        {
            // Standing still only keeps the wait animation; nothing else in the method runs.
            if (currentDirection == Direction4Ways.None)
            {
                if(!anim.isType(Anim.Wait))
                    anim.setAnimation(Anim.Wait);

                return;
            }
            else
            {
                if (anim.isType(Anim.Wait))
                    anim.setAnimation(Anim.Walk);
            }

            position.advance(currentDirection, this);

            fixErrorOffset();


            // The next step is chosen on reaching the target cell's centre, or when the reverse of
            // the current direction is pressed, which allows turning back mid-cell.
            if (position.crossedBoundary || opposedDirectionPressed())
            {

                //crossedBoundary nos diu que hemos arribado a la seguent casella. El seguent
                //codi, assumeix eixa casella com actual.

                if (forcedDirectionBoundaryCounter > 0)
                {
                    // While a forced direction is active, only a real crossing is handled; a
                    // reverse press just returns, which also skips checkLateTurn.
                    if (position.crossedBoundary)
                    {
                        forcedDirectionBoundaryCounter--;
                        if (forcedDirectionBoundaryCounter <= 0)
                        {
                            forcedDirection = Direction4Ways.None;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                //Calculem el proxim momviment, d'acord a la dirrecio'n ara en prioritat forsada
                Direction4Ways calcDir = desiredDirection;

                //abans que res, la forsada manda
                if (forcedDirection != Direction4Ways.None)
                {
                    calcDir = forcedDirection;
                }

                //la nova desired es correcta i podem caminar a eixa direcci¢
                if (calcDir != Direction4Ways.None && canGoDirection(calcDir))
                {
                    setDirection(calcDir);
                    currentDirection = calcDir;

                    //si es una direccio forsada, no resetejem la desired
                    if (forcedDirection == Direction4Ways.None)
                    {
                        desiredDirection = Direction4Ways.None;
                    }
                }

                //Ara comprovem que la direccio actual de cami puga seguir

                if (!canGoDirection(currentDirection))
                {
                    // A blocked current direction stops the player at the cell just reached.
                    currentDirection = Direction4Ways.None;
                }
                else
                {
                    //calculem el desplazament a partir de la direccio
                    Vector2 mustGoDir = GTools.directionToVector(currentDirection);

                    //i ho afegim a la posicio real
                    position.setNewTarget(position.cellX + (int)mustGoDir.X, position.cellZ + (int)mustGoDir.Y);
                }
            }

            // Runs on every moving frame, after any boundary handling.
            checkLateTurn();
        }

        void checkLateTurn()
        {
            // A late turn is still accepted up to a quarter of a cell past a centre.
            float lateTurnRangeMax = 0.25f;

            if (forcedDirectionBoundaryCounter > 0)
            {
                return;
            }

            if (forcedDirection != Direction4Ways.None)
            {
                return;
            }


            if (desiredDirection == Direction4Ways.None)
            {
                return;
            }

            if (desiredDirection == direction)
            {
                return;
            }

            int offsetX, offsetZ;

            switch (direction)
            {
                case Direction4Ways.Up:
                    // Walking Up, setNewTarget leaves offsetZ near 1, and it then falls to 0.
                    // offsetZ >= 0.75 means the player is within a quarter cell past the centre of
                    // the cell just left, and the chosen offsets point back to that cell.
                    if (position.offsetZ >= 1 - lateTurnRangeMax)
                    {
                        offsetX = 0;
                        offsetZ = 1;
                    }
                    else
                    {
                        return;
                    }
                    break;
                case Direction4Ways.Down:
                    if (position.offsetZ <= (-1) + lateTurnRangeMax)
                    {
                        offsetX = 0;
                        offsetZ = -1;
                    }
                    else
                    {
                        return;
                    }
                    break;
                case Direction4Ways.Left:
                    if (position.offsetX >= 1 - lateTurnRangeMax)
                    {
                        offsetX = 1;
                        offsetZ = 0;
                    }
                    else
                    {
                        return;
                    }
                    break;
                case Direction4Ways.Right:
                    if (position.offsetX <= (-1) + lateTurnRangeMax)
                    {
                        offsetX = -1;
                        offsetZ = 0;
                    }
                    else
                    {
                        return;
                    }
                    break;
                default:
                    return;
            }


            // The desired direction is tested from the cell just left, and if it is passable the
            // player is re-anchored there. For example, walking Up with cellZ 5 and offsetZ 0.9
            // becomes cellZ 6 and offsetZ -0.1, the same world point, and then turns.
            if (canGoDirection(desiredDirection, offsetX, offsetZ))
            {


                position.cellX += offsetX;
                position.cellZ += offsetZ;

                position.offsetX -= offsetX;
                position.offsetZ -= offsetZ;

                setDirection(desiredDirection);
                currentDirection = desiredDirection;
                desiredDirection = Direction4Ways.None;
            }

        }

        public void die()
        {
            // Invulnerability makes the call do nothing.
            if (g.invulnerable)
                return;

            // hp 0 stops update from moving the player; the shrink itself runs in
            // checkAnimationEnds, called from render.
            hp = 0;
            status = PlayerFSM.Dying;
            g.gameCamera.startZoomIn();
            g.level.sendMessageToEnemies(GameMessage.PlayerDead);
            Sound.playSfx(Sound.dead);
        }


        bool opposedDirectionPressed()
        {
            if (currentDirection == GTools.getInverseDirection(desiredDirection))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A move is allowed only into an existing non-wall cell that lacks the NoPlayerAllowed
        /// flag and holds no object whose canBlock returns true for this player. The offsets shift
        /// the cell the test starts from, as checkLateTurn needs.
        /// </summary>
        bool canGoDirection(Direction4Ways dir, int offsetX = 0, int offsetZ = 0)
        {
            //calculem la casella seguent
            Cell nextCell = getCellFollowingDirection(dir, offsetX, offsetZ);

            if (!isHeightValidCell(nextCell))
            {
                return false;
            }

            if ((nextCell.flags & CellFlags.NoPlayerAllowed) != 0)
            {
                return false;
            }

            IBlocker blocker = g.level.getBlockingObjectAt(nextCell.x, nextCell.y);
            if (blocker != null && blocker.canBlock(this))
                return false;


            //si arribem ací, piem
            return true;
        }


        /// <param name="cell">la casella a comprovar</param>
        /// <returns>Cert si la casella existeix i no es paret</returns>
        bool isHeightValidCell(Cell cell)
        {

            if (cell == null)
            {
                return false;
            }

            //no podem anar on hi haja una paret
            if (cell.isWall)
            {
                return false;
            }

            //si arribem ací, piem
            return true;
        }


        /// <summary>
        /// Retorna la celda de la direccio donada, respecte d'on estem.
        /// </summary>
        /// <param name="dir">direccio en que es busca la casella (Left, Right, Up, Down)</param>
        /// <param name="offsetX">cell offset (afegeix o desafegeix sobre la posici¢ real, per exemple per a canviar de direcci¢)</param>
        /// <param name="offsetZ">cell offset (afegeix o desafegeix sobre la posici¢ real, per exemple per a canviar de direcci¢)</param>
        /// <returns>La celda en la direcci¢ seguent</returns>
        Cell getCellFollowingDirection(Direction4Ways dir, int offsetX = 0, int offsetZ = 0)
        {
            int addx;
            int addz;

            // Up and Down change the Z cell by -1 and +1, Left and Right change X, and None yields
            // the player's own cell.
            switch (dir)
            {
                case Direction4Ways.Up:
                    addx = 0;
                    addz = -1;
                    break;
                case Direction4Ways.Down:
                    addx = 0;
                    addz = 1;
                    break;
                case Direction4Ways.Left:
                    addx = -1;
                    addz = 0;
                    break;
                case Direction4Ways.Right:
                    addx = 1;
                    addz = 0;
                    break;
                default:
                    addx = 0;
                    addz = 0;
                    break;
            }

            int newX = position.cellX + addx + offsetX;
            int newZ = position.cellZ + addz + offsetZ;

            return g.level.getCellAt(newX, newZ);
        }

        void sonicEffectSetup_dontCallDirectly(Effect effect, Snippets.DorrarenModel model, string meshName, ref Matrix world)
        {
            // Only skinned effects are set up; any other effect is left unchanged.
            SkinnedEffect skinnedEffect = effect as SkinnedEffect;

            if (skinnedEffect == null)
                return;

            skinnedEffect.DirectionalLight0.Enabled = true;
            skinnedEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
            // Light comes from the fixed direction (-1, 0, -1), normalized, with a strong 0.8 grey
            // ambient.
            Vector3 luzDir = new Vector3(-1, 0, -1);
            luzDir.Normalize();

            skinnedEffect.DirectionalLight0.Direction = luzDir;
            skinnedEffect.AmbientLightColor = new Vector3(0.8f, 0.8f, 0.8f);
            skinnedEffect.DiffuseColor = Color.White.ToVector3();

            skinnedEffect.EmissiveColor = Color.Black.ToVector3();

            if (g.partida.powerUpTimeLeft > 0)
            {
                if (g.partida.powerUpType == GameObjectEnum.PinkCoconut
                    || g.partida.powerUpType == GameObjectEnum.InfinitePinkCoconut)
                {
                    float powerUpRemainingTime = g.partida.powerUpTimeLeft;
                    // During a pink coconut power-up the blue channel pulses. |0.5 sin(4t)| lies
                    // in [0, 0.5], so after doubling, blue runs between 0 and 1 and the tint moves
                    // from yellow to white.
                    float powerUpOnColor = (float)(Math.Abs(0.5 * Math.Sin(powerUpRemainingTime * 4)));
                    // In the last 4 seconds the tint also blinks. For t = 3.1, 3100 % 300 = 100 <
                    // 150, so blue becomes 2 for that half of each 300 ms period.
                    if (powerUpRemainingTime < 4)
                        if ((int)(powerUpRemainingTime * 1000) % 300 < 150)
                        {
                            powerUpOnColor = 1;
                        }

                    skinnedEffect.DiffuseColor = new Vector3(1, 1, powerUpOnColor * 2);
                }
            }
        }

        void checkAnimationEnds()
        {
            if (status == PlayerFSM.Dying)
            {
                // Each second the dying model spins 8 radians and shrinks by 0.5, so from scale 1
                // it vanishes after 2 seconds and becomes Dead.
                deadRotation += g.tordeNoTime.secondsThisFrame * 8;
                deadScale -= g.tordeNoTime.secondsThisFrame * 0.5f;
                if (deadScale <= 0)
                {
                    deadScale = 0;
                    status = PlayerFSM.Dead;

                    // The end fadeout starts only while lives remain.
                    if(g.interPartida.lives>0)
                        FadeoutManager.startEndFadeout();
                }
            }

            if (anim.getCurrentAnimationID() == Anim.Victory)
            {
                // Plays the animal sound each time the victory animation passes time 0, while
                // getNumLoops is below 4.
                if (anim.timePassedThisFrame(0)&&anim.getNumLoops()<4)
                {
                    GTools.playAnimalSample();
                }
            }
        }

        public void update()
        {
            // Input is read on every call, even while dead or after the level ends, but in that
            // case it is only stored.
            Direction4Ways dir = Control.control();

            //solo si hay direccion pulsada el deseado cambia
            if (dir != Direction4Ways.None)
            {
                // The click plays only for a direction that is neither already queued nor being
                // walked.
                if(desiredDirection != dir&&currentDirection !=dir)
                    Sound.playSfx(Sound.clickNebulus);
                desiredDirection = dir;
            }

            if (g.player.hp <= 0 || g.partida.endLevel)
                return;

            // startWalkingWhenRequested runs first, so a standing player gets a direction and a
            // target before advancePlayer moves it.
            startWalkingWhenRequested();
            advancePlayer();
        }

        void startWalkingWhenRequested()
        {
            //si estas parado y la direccion desiada existe
            if (currentDirection != Direction4Ways.None)
            {
                return;
            }

            if (desiredDirection == Direction4Ways.None)
            {
                return;
            }

            //movemos el player
            if (canGoDirection(desiredDirection))
            {
                setDirection(desiredDirection);
                currentDirection = desiredDirection;
                desiredDirection = Direction4Ways.None;
                Vector2 mustGoDir = GTools.directionToVector(currentDirection);
                // setNewTarget moves the cell one step ahead and keeps the world point. Starting
                // Right from cellX 4 with offsetX 0 gives cellX 5 and offsetX -1, which advance
                // raises back to 0.
                position.setNewTarget(position.cellX + (int)mustGoDir.X, position.cellZ + (int)mustGoDir.Y);
            }
        }

        /// <summary>
        /// Dibuja al player.
        /// </summary>
        public void render()
        {           
            // The animation runs at 1.5 times game time, and checkAnimationEnds is driven from
            // here, so death only progresses while the player is rendered.
            anim.update(g.tordeNoTime.secondsThisFrame * 1.5f);
            checkAnimationEnds();
            float rot = rotation + deadRotation;

            // The 0.8 scale shrinks with deadScale, and deadRotation adds the death spin to the
            // facing rotation.
            anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix,
                Matrix.CreateScale(0.8f * deadScale) *
                Matrix.CreateRotationY(rot) *
                Matrix.CreateTranslation(position.getVector3()), shaderSetupCallback);

            // Two smoke puffs are emitted per walk cycle, when the animation passes 0.45 and 0.95.
            if (anim.isType(Anim.Walk))
            {
                if (anim.timePassedThisFrame(0.45f))
                {
                    ParticleManager.emitParticle(ParticleType.WalkSmoke, position.getVector3());
                }
                if (anim.timePassedThisFrame(0.95f))
                {
                    ParticleManager.emitParticle(ParticleType.WalkSmoke, position.getVector3());
                }
            }
        }

	}
	
}
