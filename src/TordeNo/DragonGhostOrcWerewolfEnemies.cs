/*
 * Four maze enemies (dragon, ghost, orc and werewolf) each run a per-frame mode machine on top of
 * FSMTypeEnemy. Each update2 lowers currentModeTimeLeft, lets modeDecision switch modes on timers
 * or conditions, advances the position, and picks a new route in crossBoundaryDecision only when a
 * cell boundary has been crossed. An EnemyDie message starts a shrink-and-spin death, and ghosts,
 * orcs and werewolves later respawn at their initial position. Werewolves also share static state,
 * so classUpdate must run once per frame and classInitializeLevel once per level.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Snippets;

namespace TordeNo {
	public class DragonEnemy : TordeNo.FSMTypeEnemy, ISpeedControl {
		/// <summary>
		/// Resting flight altitude; getDragonFlyHeight scales it down and back up around each egg
		/// drop.
		/// </summary>
		float baseHeight;
		/// <summary>
		/// Height from the last non-dying call, so a dying dragon stays at the altitude where it
		/// was hit.
		/// </summary>
		float lastY;
		/// <summary>
		/// Counts eggs laid so far; crossBoundaryDecision stops starting new drops once this
		/// reaches 60.
		/// </summary>
		int laidEggAmount;
		DorrarenModel.ShaderSetupCallback shaderSetupCallback;

		public DragonEnemy() {
			radii = 0.2f;
			randomSpeed = cpp.fRandBetween(0.0f, 0.3f);
			objectInit();
			// Set after objectInit, which does not read it; the first render happens after
			// construction.
			baseHeight = 1.5f;
			laidEggAmount = 0;
			// The delegate is built once here and reused on every render call, rather than being
			// recreated each frame.
			shaderSetupCallback = new DorrarenModel.ShaderSetupCallback(shaderSetupCallback_DontCallMeDirectly);
		}

		public override void initialize() {
			objectInit();
		}

		/// <summary>
		/// The dragon turns and moves faster only while chasing on sight, for example 4.8 plus
		/// randomSpeed up to 0.3 when moving; in every other mode both speeds are 2.0 plus
		/// randomSpeed.
		/// </summary>
		public float getSpeed(bool turnSpeed) {
			if(enemyMode == EnemyFSMMode.SightChaseMode) {
				if(turnSpeed) return 3.4f + randomSpeed;
				return 4.8f + randomSpeed;
			} else {
				return 2.0f + randomSpeed;
			}
		}

		public void objectInit() {
			position = initialPosition;
	
			setDirection(initialDirection);

			// A dead dragon only gets its position and direction reset; the early return keeps it
			// in DeadMode with its old animation.
			if(enemyMode == EnemyFSMMode.DeadMode) return;


			setRandomMode();
			deadRotation = 0.0f;
			deadScale = 1.0f;
			anim = new DorrarenAnimationPlayer(g.model.dragon);
			anim.setAnimation(Anim.Wait);
		}

		protected override void resetMode() {
			setRandomMode();
		}

		public override bool canKillPlayer() {
			return false;
		}

		public override bool canBeEaten() {
			// The dragon can only be eaten during a non-freeze power-up, and only near the ground:
			// height under 0.3 means less than 0.2 s left in LayEggModeDown, or more than 0.8 s
			// left in LayEggModeUp.
			if(g.partida.powerUpTimeLeft <= 0.0f) return false;
			if(g.partida.powerUpType == GameObjectEnum.Freeze) return false;
			if(getDragonFlyHeight() < 0.3f) return true;
			return false;
		}

		private void layEgg() {
			// The egg is a one-coin MoneyObject placed at the centre of the dragon's current cell,
			// and it also counts toward the level's coconut total.
			Vector2 pos = new Vector2(position.cellX + 0.5f, position.cellZ + 0.5f);
			var coin = new MoneyObject();
			coin.moneyPlus = 1;
			coin.setStaticSpriteRectangle(IngameGfx.yellowCoconut);
			coin.scale = 1.6f;
			coin.noScore = true;
			coin.type = GameObjectEnum.Coin1;
			coin.position = new Position(pos);
			coin.lastPosition = coin.position;
			coin.visible = true;
			g.level.addToObjectList(coin);
			g.level.nCoconuts++;
			laidEggAmount++;
		}

		private void modeDecision() {
			switch(enemyMode) {
			// The egg is dropped when the descent timer runs out, at the moment getDragonFlyHeight
			// has reached zero. The dragon then climbs back, and when that timer ends it returns
			// to random wandering.
			case EnemyFSMMode.LayEggModeDown:
				if(currentModeTimeLeft <= 0.0f) {
					layEgg();
					setLayEggModeUp();
				}
				break;
			case EnemyFSMMode.LayEggModeUp:
				if(currentModeTimeLeft <= 0.0f) {
					setRandomMode();
					processRandomMode();
				}
				break;
            case EnemyFSMMode.PanicMode:
				if(currentModeTimeLeft <= 0.0f) {
					setRandomMode();
				}
				break;
            

            // Death spins at 8 rad/s and shrinks at 0.5/s, so the scale goes from 1 to 0 in 2
            // seconds before DeadMode is entered.
            case EnemyFSMMode.DyingMode:
                deadRotation += g.tordeNoTime.secondsThisFrame * 8.0f;
                deadScale -= g.tordeNoTime.secondsThisFrame * 0.5f;
                if (deadScale <= 0.0f)
                {
                    deadScale = 0.0f;
                    enemyMode = EnemyFSMMode.DeadMode;
                    currentModeTimeLeft = 2.0f;
                }
                break;
            // The dragon has no respawn branch, so it stays in DeadMode.
            case EnemyFSMMode.DeadMode:
                break;
			}
		}

		/// <summary>
		/// Reports whether any visible coin, power-up or arrow lies within dst cells of the dragon.
		/// Squared distances are compared, so no square root is needed; with dst 1 and integer
		/// cells, only an object in the same cell counts.
		/// </summary>
		private bool getEggNearby(float dst) {
			float sqDst = dst * dst;
			int cnt = g.level.objectList.Count();
			for(int i = 0; i < cnt; ++i) {
				GameObject o = g.level.objectList[i];
				if((o is MoneyObject) || (o is GenericPowerup) || (o is Arrow)) {
					if(o.visible) {
						float sqDist = Tools.sqr(position.cellX - o.position.cellX) + Tools.sqr(position.cellZ - o.position.cellZ);
						if(sqDist < sqDst) return true;
					}
				}
			}
			return false;
		}

		private void crossBoundaryDecision() {
			// While descending, no routing decision is made at boundaries.
			if(enemyMode == EnemyFSMMode.LayEggModeDown) {
			} else if(enemyMode == EnemyFSMMode.RandomMode) {
				bool eggNearby = getEggNearby(1.0f);
				// A new egg is started only on an empty cell, below the 60-egg cap, and when the
				// player is more than one cell away by Manhattan distance. Otherwise the dragon
				// keeps wandering.
				if(eggNearby == false && laidEggAmount < 60 && g.player.position.getManhattanDistanceTo(position) > 1) {
					setLayEggModeDown();
				} else {
					processRandomMode();
				}
			} else if(enemyMode == EnemyFSMMode.PanicMode) {
				processRandomMode();
			} else if ( enemyMode == EnemyFSMMode.ChaseMode ) {
				processChasePlayer();
			} else if(enemyMode == EnemyFSMMode.SightChaseMode) {
				processChasePlayer(2);
			}
		}

		protected override void update2(TordeNoTime kgt) {
			currentModeTimeLeft -= kgt.secondsThisFrame;
			modeDecision();
			if(advancingMode()) {
				position.advance(direction, this);
			}

			if(position.crossedBoundary) {
				crossBoundaryDecision();
			}

			// Switches the idle pose to walking once the first update has run.
			if(anim.isType(Anim.Wait) == true)
				anim.setAnimation(Anim.Walk);
		}

		void shaderSetupCallback_DontCallMeDirectly(
			Effect _effect, DorrarenModel model, string meshName, ref Matrix world) {

			// Only skinned meshes are tinted; any other effect is left unchanged.
			SkinnedEffect effect = _effect as SkinnedEffect;
			if(effect == null) return;

			// While a power-up runs, the body takes the base-class panic colour; otherwise it is
			// drawn untinted.
			if(g.partida.powerUpTimeLeft > 0.0f) {
				effect.DiffuseColor = genericGetDiffusePanicColor();
			} else {
				effect.DiffuseColor = Color.White.ToVector3();
			}

			effect.Alpha = genericGetAlpha();
		}

		private float getDragonFlyHeight() {
			// The cached height is returned here so the dragon does not snap to a new height while
			// dying.
			if(enemyMode == EnemyFSMMode.DyingMode) return lastY;

			float y = baseHeight;
			if(enemyMode == EnemyFSMMode.LayEggModeDown) {
				// Linear descent: with 0.4 s left the height is 1.5 × 0.4 = 0.6, reaching 0 as the
				// timer expires.
				y *= currentModeTimeLeft;
			}
			if(enemyMode == EnemyFSMMode.LayEggModeUp) {
				// Linear ascent mirrors the descent; with 0.25 s left the height is 1.5 × 0.75 =
				// 1.125.
				y *= 1.0f - currentModeTimeLeft;
			}

			lastY = y;
			return y;
		}

		override public void render() {
			// Animation is frozen during freeze mode, but the model is still drawn.
			if(!GTools.freezeMode()) anim.update(g.tordeNoTime.secondsThisFrame);
			float y = getDragonFlyHeight();
			// The transform is built in the order scale, then yaw (facing plus death spin), then
			// translation lifted by the flight height.
			anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix, Matrix.CreateScale(0.8f * deadScale) * Matrix.CreateRotationY(rotation + deadRotation) * Matrix.CreateTranslation(position.getVector3() + new Vector3(0.0f, y, 0.0f)), shaderSetupCallback);
		}

		public override bool customMessageReceiver(GameMessage msg) {
			switch(msg) {
			case GameMessage.EnemyDie:
				// Dying or dead enemies ignore repeat kill messages, so score and the eaten
				// counter increase only once per death.
				if(enemyMode != EnemyFSMMode.DyingMode && enemyMode != EnemyFSMMode.DeadMode) {
					enemyMode = EnemyFSMMode.DyingMode;
					anim.setAnimation(Anim.Die);
					if(g.level.hasInfinitePowerup == false) {
						g.interPartida.score += 100;
					}
					GTools.playAnimalSample();
					g.game.incrementEatenEnemies();
				}
				// The message is reported as handled even when it is ignored.
				return true;
			}

			return false;
		}

	}

	public class GhostEnemy : TordeNo.FSMTypeEnemy, ISpeedControl {
		DorrarenModel.ShaderSetupCallback shaderSetupCallback;

		public GhostEnemy() {
			radii = 0.2f;
			randomSpeed = cpp.fRandBetween(0.0f, 0.3f);
			objectInit();
			shaderSetupCallback = new DorrarenModel.ShaderSetupCallback(shaderSetupCallback_DontCallMeDirectly);
		}

		public override void initialize() {
			objectInit();
		}

		public void objectInit() {
			position = initialPosition;
			setDirection(initialDirection);
			// A fresh ghost waits one second in RespawnMode before moving.
			setRespawnMode(1.0f);
			deadRotation = 0.0f;
			deadScale = 1.0f;
			anim = new DorrarenAnimationPlayer(g.model.ghost);
			anim.setAnimation(Anim.Wait);
		}

		public float getSpeed(bool turnSpeed) {
		    // Turning is almost instant at 25; during panic the ghost moves at 2.5, and otherwise
		    // at a value from GTools.getDiffVal.
		    if(turnSpeed) return 25.0f + randomSpeed;
			if(enemyMode == EnemyFSMMode.PanicMode) return 2.5f + randomSpeed;
		    return GTools.getDiffVal(2.4f + randomSpeed, 0.7f);
		}


		protected override void resetMode() {
			setScatterMode();
		}
		private void modeDecision() {
			// handlePanicMode runs before the switch, so a mode it sets is handled in the same
			// frame.
			handlePanicMode();

		    switch (enemyMode)
		        {
                case EnemyFSMMode.DyingMode:
                    deadRotation += g.tordeNoTime.secondsThisFrame * 8.0f;
                    deadScale -= g.tordeNoTime.secondsThisFrame * 0.5f;
                    if (deadScale <= 0.0f)
                    {
                        deadScale = 0.0f;
                        enemyMode = EnemyFSMMode.DeadMode;
                        currentModeTimeLeft = 2.0f;
                    }
                    break;
               // Two seconds after the death animation ends, the ghost is reinitialised at its
               // start cell with a longer 2-second respawn wait.
               case EnemyFSMMode.DeadMode:
                    if (currentModeTimeLeft <= 0.0f)
                    {
                        initialize();
                        position = initialPosition;
                        anim.setAnimation(Anim.Wait);
                        setRespawnMode(2.0f);
                    }
                    break;
                case EnemyFSMMode.RespawnMode:
                    // Adding back this frame's time cancels the decrement in update2. This holds
                    // the timer above 0.75 s while a power-up runs or the player is within 5
                    // cells, so the ghost does not leave its spawn.
                    if(currentModeTimeLeft > 0.75f) {
                        if(g.partida.powerUpTimeLeft > 0.0f || playerNearby(5)) {
                            currentModeTimeLeft += g.tordeNoTime.secondsThisFrame;
                        }
                    }
                    if (currentModeTimeLeft <= 0.0f)
                    {
                        setScatterMode();
                    }
                    break;
                case EnemyFSMMode.PanicMode:
                    if (currentModeTimeLeft <= 0.0f)
                    {
                        setScatterMode();
                    }
                    break;
                case EnemyFSMMode.ScatterMode:
                    if (anim.getCurrentAnimationID() != Anim.Walk)
                    {
                        anim.setAnimation(Anim.Walk);
                    }
                    
                    if( currentModeTimeLeft < 0.0f )
                    {
                        // When the scatter timer ends, the ghost chases only if three things hold:
                        // the player is near, the player is within 40 cells of the ghost's scatter
                        // point, and the level's chaser cap is not reached. Otherwise it picks a
                        // new scatter leg.
                        if(playerNearby(20) && g.player.position.getManhattanDistanceTo(scatterPosition) < 40 &&  g.level.getNumChasingEnemies() < g.partida.maxChasingEnemies) {
                            setChaseMode();
                        } else {
                            setScatterMode();
                        }
                    }
                    break;

                case EnemyFSMMode.ChaseMode:
                    // A chasing ghost gives up once it strays more than 40 cells (Manhattan) from
                    // its scatter point.
                    int distanceToScatterPoint = position.getManhattanDistanceTo(scatterPosition);
                    if (distanceToScatterPoint > 40)
                    {
                        setScatterMode();
                    }

                    if (currentModeTimeLeft < 0.0f)
                    {
                        setScatterMode();
                    }
                    break;
                case EnemyFSMMode.SightChaseMode:
                    break;

		    }
        }

		private void crossBoundaryDecision() {
		    if (enemyMode == EnemyFSMMode.PanicMode)
		        {
			        processSpecialPanicMode();
                    return;
        }

            // A dead player also sends the ghost back toward its scatter point, falling back to a
            // random move when no scatter route is found.
            if (enemyMode == EnemyFSMMode.ScatterMode || g.player.hp <= 0.0f)
		    {
			    if(processScatterMode(scatterPosition.cellX, scatterPosition.cellZ) == false) {
				    processRandomMode();
			    }
                return;
            }
            
            if ( enemyMode == EnemyFSMMode.ChaseMode )
            {
                FollowPathResult result = processChasePlayer();
                // Any result other than OK (no path, or a turn-around) sets the mode timer to
                // 1 second.
                if(result != FollowPathResult.OK) {
                    currentModeTimeLeft = 1.0f;
                }
            }
		}

		protected override void update2(TordeNoTime kgt) {
			currentModeTimeLeft -= kgt.secondsThisFrame;
		    modeDecision();
		    if (advancingMode()) position.advance(direction, this);
		    if (position.crossedBoundary) crossBoundaryDecision();

		    if (anim.isType(Anim.Wait) == true)
		        anim.setAnimation(Anim.Walk);
		}

		void shaderSetupCallback_DontCallMeDirectly(
			Effect _effect, DorrarenModel model, string meshName, ref Matrix world) {

			SkinnedEffect effect = _effect as SkinnedEffect;
			if(effect == null) return;

			if(g.partida.powerUpTimeLeft > 0.0f) {
				effect.DiffuseColor = genericGetDiffusePanicColor();
			} else {
				effect.DiffuseColor = Color.White.ToVector3();
			}

			effect.Alpha = genericGetAlpha();
		}

		public override void render() {
			if(!GTools.freezeMode()) anim.update(g.tordeNoTime.secondsThisFrame);
			anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix, Matrix.CreateScale(0.8f * deadScale) * Matrix.CreateRotationY(rotation + deadRotation) * Matrix.CreateTranslation(position.getVector3()), shaderSetupCallback);
		}

		public override bool customMessageReceiver(GameMessage msg) {
			switch(msg) {
			case GameMessage.EnemyDie:
				if(enemyMode != EnemyFSMMode.DyingMode && enemyMode != EnemyFSMMode.DeadMode) {
					enemyMode = EnemyFSMMode.DyingMode;
					anim.setAnimation(Anim.Die);
					if(g.level.hasInfinitePowerup == false) {
						g.interPartida.score += 100;
					}
					GTools.playAnimalSample();
					g.game.incrementEatenEnemies();
				}
				return true;
			}

			return false;
		}

	}

	public class OrcEnemy : TordeNo.FSMTypeEnemy, ISpeedControl {
		DorrarenModel.ShaderSetupCallback shaderSetupCallback;
		/// <summary>
		/// Time in milliseconds of the last sighting; -1 lets the first sighting play the roar.
		/// </summary>
		int lastChaseSound = -1;

		public OrcEnemy() {
			radii = 0.2f;
			randomSpeed = cpp.fRandBetween(0.0f, 0.3f);
			objectInit();
			shaderSetupCallback = new DorrarenModel.ShaderSetupCallback(shaderSetupCallback_DontCallMeDirectly);
		}

		public override void initialize() {
			objectInit();
		}

		public float getSpeed(bool turnSpeed) {
			if (enemyMode == EnemyFSMMode.SightChaseMode)
			{
				// During a sight chase the orc's turn speed comes from GTools.getDiffVal with no
				// random part, while its movement speed does include randomSpeed.
				if(turnSpeed) return GTools.getDiffVal(4.4f, 4.0f);
				return 4.8f + randomSpeed;
			}
			return 2.0f + randomSpeed;
		}

		public void objectInit() {
			position = initialPosition;
			setDirection(initialDirection);
			setRespawnMode(1.0f);
			deadRotation = 0.0f;
			deadScale = 1.0f;
			anim = new DorrarenAnimationPlayer(g.model.orc);
			anim.setAnimation(Anim.Wait);
		}

		protected override void resetMode() {
			setRandomMode();
		}

		/// <summary>
		/// Sight is a straight ray along the current heading. The player must share the orc's row
		/// (when heading along X) or column (when heading along Z) and stand ahead of it.
		/// </summary>
		private bool isPlayerVisible() {
			Vector2 dir = GTools.directionToVector(direction);
			int crDirX = (int)dir.X;
			int crDirY = (int)dir.Y;
			int pX = g.player.position.cellX;
			int pY = g.player.position.cellZ;
			if(crDirY == 0) {
				if(pY != position.cellZ) return false;
				if(crDirX < 0 && pX > position.cellX) return false;
				if(crDirX > 0 && pX < position.cellX) return false;
			} else {
				if(pX != position.cellX) return false;
				if(crDirY < 0 && pY > position.cellZ) return false;
				if(crDirY > 0 && pY < position.cellZ) return false;
			}

			int crX = position.cellX;
			int crY = position.cellZ;
			// Walks at most 16 cells from the orc's own cell toward the player. Any wall cell
			// returns false, and the walk stops when it reaches the player's cell, which is not
			// itself tested. Example: orc at (5,3) heading +X with the player at (9,3) checks
			// cells 5 to 8.
			for(int i = 0; i < 16; ++i) {
				Cell c = g.level.getCellAt(crX, crY);
				if(c != null) {
					if(c.isWall) return false;
				}

				crX += crDirX;
				crY += crDirY;
				if(crX == pX && crY == pY) break;
			}

			return true;
		}

		private void processChaseEnemyOnSight() {
			if(isPlayerVisible()) {
				setSightChaseMode();
				// The timestamp is refreshed on every frame the player is seen, so the roar
				// repeats only after more than a second without a sighting.
				if( g.tordeNoTime.totalMilis > lastChaseSound + 1000 ) {
					Sound.playSfx(Sound.orc);
				}
				lastChaseSound = g.tordeNoTime.totalMilis;
			}
		}

		private void modeDecision() {
			handlePanicMode();
			switch(enemyMode) {
			case EnemyFSMMode.RandomMode:
				// Only a wandering orc looks for the player; a sight chase, once started,
				// continues from there.
				processChaseEnemyOnSight();
				break;
			case EnemyFSMMode.DyingMode:
				deadRotation += g.tordeNoTime.secondsThisFrame * 8.0f;
				deadScale -= g.tordeNoTime.secondsThisFrame * 0.5f;
				if(deadScale <= 0.0f) {
					deadScale = 0.0f;
					enemyMode = EnemyFSMMode.DeadMode;
					currentModeTimeLeft = 2.0f;
				}
				break;
			case EnemyFSMMode.DeadMode:
				if(currentModeTimeLeft <= 0.0f) {
					initialize();
					position = initialPosition;
					anim.setAnimation(Anim.Wait);
					setRespawnMode(2.0f);
				}
				break;
			case EnemyFSMMode.RespawnMode:
				if(currentModeTimeLeft > 0.75f) {
					if(g.partida.powerUpTimeLeft > 0.0f || playerNearby(5)) {
						currentModeTimeLeft += g.tordeNoTime.secondsThisFrame;
					}
				}
				if(currentModeTimeLeft <= 0.0f) {
					setRandomMode();
				}
				break;
			case EnemyFSMMode.PanicMode:
				if(currentModeTimeLeft <= 0.0f) {
					setRandomMode();
				}
				break;
			case EnemyFSMMode.ScatterMode:
				if(anim.getCurrentAnimationID() != Anim.Walk) {
					anim.setAnimation(Anim.Walk);
				}
				if(currentModeTimeLeft < 0.0f) {
					// When the scatter timer ends, the orc switches straight to a sight chase,
					// with no visibility check.
					setSightChaseMode();
				}
				break;
			}
		}

		private void crossBoundaryDecision() {
			if(enemyMode == EnemyFSMMode.RandomMode) {
				processRandomMode();
			} else if(enemyMode == EnemyFSMMode.PanicMode) {
				processRandomMode();
			} else if(enemyMode == EnemyFSMMode.ScatterMode || g.player.hp <= 0.0f) {
				if(processScatterMode(scatterPosition.cellX, scatterPosition.cellZ) == false) {
					processRandomMode();
				}
			} else if(enemyMode == EnemyFSMMode.ChaseMode) {
				processChasePlayer();
			} else if(enemyMode == EnemyFSMMode.SightChaseMode) {
				processChasePlayer(2);
			}
		}

		protected override void update2(TordeNoTime kgt) {
			currentModeTimeLeft -= kgt.secondsThisFrame;
			modeDecision();
			if(advancingMode()) {
				position.advance(direction, this);
			}

			if(position.crossedBoundary) {
				crossBoundaryDecision();
			}

			if(anim.isType(Anim.Wait) == true)
				anim.setAnimation(Anim.Walk);
		}

		void shaderSetupCallback_DontCallMeDirectly(
			Effect _effect, DorrarenModel model, string meshName, ref Matrix world) {

			SkinnedEffect effect = _effect as SkinnedEffect;
			if(effect == null) return;

			if(g.partida.powerUpTimeLeft > 0.0f) {
				effect.DiffuseColor = genericGetDiffusePanicColor();
			} else {
				effect.DiffuseColor = Color.White.ToVector3();
			}

			effect.Alpha = genericGetAlpha();
		}

		public override void render() {
			if(!GTools.freezeMode()) anim.update(g.tordeNoTime.secondsThisFrame);
			anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix, Matrix.CreateScale(0.8f * deadScale) * Matrix.CreateRotationY(rotation + deadRotation) * Matrix.CreateTranslation(position.getVector3()), shaderSetupCallback);
		}

		public override bool customMessageReceiver(GameMessage msg) {
			switch(msg) {
			case GameMessage.EnemyDie:
				if(enemyMode != EnemyFSMMode.DyingMode && enemyMode != EnemyFSMMode.DeadMode) {
					enemyMode = EnemyFSMMode.DyingMode;
					anim.setAnimation(Anim.Die);
					if(g.level.hasInfinitePowerup == false) {
						g.interPartida.score += 200;
					}
					GTools.playAnimalSample();
					g.game.incrementEatenEnemies();
				}
				return true;
			}

			return false;
		}
	}

	//WEREWOLF
	public class WerewolfEnemy : TordeNo.FSMTypeEnemy, ISpeedControl {
		/// <summary>
		/// Hands out a rotating index 0 to 3 to each werewolf created, which staggers respawn times
		/// and scatter directions.
		/// </summary>
		static int offsetStaticCounter = 0;

		/// <summary>
		/// Seconds spent in the shared phase; all werewolves read these two fields, so they scatter
		/// and chase together.
		/// </summary>
		static float commonCurrentModeTime;
		static bool commonChaseMode;

		DorrarenModel.ShaderSetupCallback shaderSetupCallback;
		int offsetType;

		public WerewolfEnemy() {
			radii = 0.2f;
			offsetType = offsetStaticCounter % 4;
			offsetStaticCounter++;
			randomSpeed = cpp.fRandBetween(0.0f, 0.3f);
			objectInit();
			shaderSetupCallback = new DorrarenModel.ShaderSetupCallback(shaderSetupCallback_DontCallMeDirectly);
		}

		public override void initialize() {
			objectInit();
		}

		public static void classUpdate(TordeNoTime kgt) {
			commonCurrentModeTime += kgt.secondsThisFrame;
			// Timing of the shared phase: scatter ends after GTools.getDiffVal(30, -20) seconds,
			// and the chase that follows ends after GTools.getDiffVal(10, 5) seconds. The timer
			// resets at each switch.
			if( commonChaseMode == false && commonCurrentModeTime > GTools.getDiffVal( 30.0f, -20.0f )) {
				commonChaseMode = true;
				commonCurrentModeTime = 0.0f;
			}
			if(commonChaseMode == true && commonCurrentModeTime > GTools.getDiffVal( 10.0f, 5.0f )) {
				commonChaseMode = false;
				commonCurrentModeTime = 0.0f;
			}
		}

		public static void classInitializeLevel() {
			commonCurrentModeTime = 0.0f;
			commonChaseMode = false;
		}

		public void objectInit() {
			position = initialPosition;
			setDirection(initialDirection);
			// Staggered first spawn: werewolves with offsets 0 to 3 wait 2, 5, 8 and 11 seconds.
			setRespawnMode(2.0f + offsetType * 3);
			deadRotation = 0.0f;
			deadScale = 1.0f;
			anim = new DorrarenAnimationPlayer(g.model.werewolf);
			anim.setAnimation(Anim.Wait);
		}

		public float getSpeed(bool turnSpeed) {
		    if(turnSpeed) return 25.0f + randomSpeed;
			if(enemyMode == EnemyFSMMode.PanicMode) return 2.5f + randomSpeed;
		    return GTools.getDiffVal(2.8f + randomSpeed, 0.7f);
		}

		protected override void resetMode() {
			setScatterMode();
		}

		private void modeDecision() {
			handlePanicMode();

		    switch (enemyMode)
		        {
                case EnemyFSMMode.DyingMode:
                    deadRotation += g.tordeNoTime.secondsThisFrame * 8.0f;
                    deadScale -= g.tordeNoTime.secondsThisFrame * 0.5f;
                    if (deadScale <= 0.0f)
                    {
                        deadScale = 0.0f;
                        enemyMode = EnemyFSMMode.DeadMode;
                        currentModeTimeLeft = 2.0f;
                    }
                    break;
               case EnemyFSMMode.DeadMode:
                    if (currentModeTimeLeft <= 0.0f)
                    {
                        initialize();
                        position = initialPosition;
                        anim.setAnimation(Anim.Wait);
                        setRespawnMode(2.0f);
                    }
                    break;
                case EnemyFSMMode.RespawnMode:
                    // Same spawn hold as the ghost, but the timer is held above 1.0 s.
                    if(currentModeTimeLeft > 1.0f) {
                        if(g.partida.powerUpTimeLeft > 0.0f || playerNearby(5)) {
                            currentModeTimeLeft += g.tordeNoTime.secondsThisFrame;
                        }
                    }
                    if (currentModeTimeLeft <= 0.0f)
                    {
                        setScatterMode();
                    }
                    break;
                case EnemyFSMMode.PanicMode:
                    if (currentModeTimeLeft <= 0.0f)
                    {
                        setScatterMode();
                    }
                    break;
                case EnemyFSMMode.ScatterMode:
				// Follows the shared phase flag, so every scattering werewolf switches to chase in
				// the same frame the flag turns on.
				if(commonChaseMode == true) {
					setChaseMode();
				}

                    if (anim.getCurrentAnimationID() != Anim.Walk)
                    {
                        anim.setAnimation(Anim.Walk);
                    }
                    break;
                case EnemyFSMMode.ChaseMode:
				if(commonChaseMode == false) {
					setScatterMode();
				}
					break;
                case EnemyFSMMode.SightChaseMode:
                    break;
		    }
        }

	/// <summary>
	/// A cell is walkable only if it exists, is not a wall and has a floor (floorIndex not -1).
	/// </summary>
	bool isValidCell(int x, int y) {
		Cell cell = g.level.getCellAt(x, y);
		if(cell == null) return false;
		if(cell.isWall == true) return false;
		if(cell.floorIndex == -1) return false;
		return true;
	}

	/// <summary>
	/// Places scatterPosition near the player. Offsets 0 to 3 are the four diagonals and 4 to 7 the
	/// four axis directions, at a distance shortened by a random amount but never below 1. Returns
	/// false if neither that cell nor any of its eight neighbours is walkable.
	/// </summary>
	bool calculateScatterPosition(int offset, int scatterDistance) {
		int kx = 1, ky = 1;
		switch(offset) {
			case 0:
			kx = 1;
			ky = 1;
			break;
			case 1:
			kx = -1;
			ky = 1;
			break;
			case 2:
			kx = -1;
			ky = -1;
			break;
			case 3:
			kx = 1;
			ky = -1;
			break;
			
			case 4:
			kx = 1;
			ky = 0;
			break;
			case 5:
			kx = -1;
			ky = 0;
			break;
			case 6:
			kx = 0;
			ky = -1;
			break;
			case 7:
			kx = 0;
			ky = 1;
			break;
		}

		// Example: player at (10,10), offset 1, distance 4 minus a random 1 gives 3, so the target
		// is (7,13).
		scatterDistance -= cpp.randBetween(0,3);
		if(scatterDistance < 1) scatterDistance = 1;
		int x = g.player.position.cellX + kx * scatterDistance;
		int y = g.player.position.cellZ + ky * scatterDistance;

		if(isValidCell(x, y) == true) {
			scatterPosition.cellX = x;
			scatterPosition.cellZ = y;
			return true;
		}

		// Fallback search of the 3×3 block around the target, row by row from (x-1, y-1); the
		// first walkable cell is used.
		for(int i = -1; i < 2; ++i ) {
			for(int j = -1; j < 2; ++j ) {
				if(isValidCell(x+ j, y + i) == true) {
					scatterPosition.cellX = x + j;
					scatterPosition.cellZ = y + i;
					return true;
				}
			}
		}

		return false;
}

		private void crossBoundaryDecision() {
		    if (enemyMode == EnemyFSMMode.PanicMode)
		        {
			        processSpecialPanicMode();
                    return;
        }
			// With the player dead, werewolves only wander at random.
			if(g.player.hp <= 0.0f) {
				processRandomMode();
				return;
			}
		    if (enemyMode == EnemyFSMMode.ChaseMode)
		    {
                processChasePlayer();
                // processChasePlayer can switch the mode to ScatterMode. In that case execution
                // falls through and a scatter route is picked at this same boundary.
                if(enemyMode != EnemyFSMMode.ScatterMode) {
                    return;
                }
		    }

		    if(enemyMode == EnemyFSMMode.ScatterMode) {
				// Tries up to eight directions around the player, starting from this werewolf's
				// own offset, so werewolves tend to surround the player from different sides. If
				// every attempt fails, scatterPosition keeps its previous value.
				for(int i = 0; i < 8; ++i) {
					if(calculateScatterPosition((offsetType + i) % 8, 4) == true) break; 
				}
                // Routes to the scatter cell first, then straight to the player's cell, and moves
                // randomly only if both fail.
                if(processScatterMode(scatterPosition.cellX, scatterPosition.cellZ) == false && processScatterMode(g.player.position.cellX, g.player.position.cellZ) == false) {
                    processRandomMode();
                }
            }
		}

		protected override void update2(TordeNoTime kgt) {
			currentModeTimeLeft -= kgt.secondsThisFrame;
		    modeDecision();
			if(advancingMode()) position.advance(direction, this);
		    if (position.crossedBoundary) crossBoundaryDecision();

		    if (anim.isType(Anim.Wait) == true)
		        anim.setAnimation(Anim.Walk);
		}

		void shaderSetupCallback_DontCallMeDirectly(
			Effect _effect, DorrarenModel model, string meshName, ref Matrix world) {

			SkinnedEffect effect = _effect as SkinnedEffect;
			if(effect == null) return;

			if(g.partida.powerUpTimeLeft > 0.0f) {
				effect.DiffuseColor = genericGetDiffusePanicColor();
			} else {
				effect.DiffuseColor = Color.White.ToVector3();
			}

			effect.Alpha = genericGetAlpha();
		}

		public override void render() {
			if(!GTools.freezeMode()) anim.update(g.tordeNoTime.secondsThisFrame);
			anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix, Matrix.CreateScale(0.8f * deadScale) * Matrix.CreateRotationY(rotation + deadRotation) * Matrix.CreateTranslation(position.getVector3()), shaderSetupCallback);
		}

		public override bool customMessageReceiver(GameMessage msg) {
			switch(msg) {
			case GameMessage.EnemyDie:
				if(enemyMode != EnemyFSMMode.DyingMode && enemyMode != EnemyFSMMode.DeadMode) {
					enemyMode = EnemyFSMMode.DyingMode;
					anim.setAnimation(Anim.Die);
					if(g.level.hasInfinitePowerup == false) {
						g.interPartida.score += 500;
					}
					GTools.playAnimalSample();
					g.game.incrementEatenEnemies();
				}
				return true;
			}

			return false;
		}

		override public string getIngameDebugString() {
			// Shows the first four letters of the mode name and the shared phase timer to one
			// decimal place, for example "Scat 12.3".
			string tmp = String.Format("{0}", enemyMode);

			return String.Format("{0} {1:0.0}", tmp.Substring(0,4), commonCurrentModeTime);
		}
	}
}
