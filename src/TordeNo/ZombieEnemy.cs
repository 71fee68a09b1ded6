/*
 * Drives one zombie through a mode machine. Each update2 counts down the mode timer, runs
 * modeDecision, moves when advancingMode allows, and on a cell boundary steers toward the next
 * walk-path point. An EnemyDie message starts DyingMode, where the zombie spins and shrinks to
 * nothing. It then waits two seconds in DeadMode, reinitializes, and waits in RespawnMode before
 * following its path again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;
using Snippets.Facebook;

namespace TordeNo
{
	public class ZombieEnemy : FSMTypeEnemy, ISpeedControl
	{
		DorrarenModel.ShaderSetupCallback shaderSetupCallback;

		public ZombieEnemy()
		{
			radii = 0.2f;
			// This per-zombie offset is added to every value getSpeed returns.
			randomSpeed = GTools.getDiffVal(cpp.fRandBetween(0, 0.3f), 1f);

			objectInit();

			shaderSetupCallback = shaderSetupCallback_DontCallMeDirectly;
		}

		public float getSpeed(bool turnSpeed)
		{
			// In PanicMode only the turn speed rises, 15 instead of 10; forward speed stays 2.8
			// plus the offset.
			if(this.enemyMode == EnemyFSMMode.PanicMode)
			{
				if(turnSpeed)
					return 15f + randomSpeed;
			}

			if(turnSpeed)
				return 10f + randomSpeed;
			return 2.8f + randomSpeed;
		}

		public override void initialize()
		{
			this.objectInit();
		}

		public void objectInit()
		{
			position = initialPosition;
			setDirection(initialDirection);
			walkPathIndex = 0;

			deadRotation = 0f;
			deadScale = 1f;

			setRespawnMode(1f);

			// inicializar animador
			anim = new DorrarenAnimationPlayer(g.model.zombie);
			anim.setAnimation(Anim.Walk);
		}

		protected override void resetMode()
		{
			setFollowPathMode();
		}

		void modeDecision()
		{
			handlePanicMode();

			switch (enemyMode)
			{
				case EnemyFSMMode.DyingMode:
					deadRotation += g.tordeNoTime.secondsThisFrame * 8f;

					// escalar zombi para simular que se está enterrando
					deadScale -= g.tordeNoTime.secondsThisFrame * 0.5f;
					// Shrinking at 0.5 per second takes two seconds to go from scale 1 to 0, while
					// the model spins at 8 radians per second.
					if (deadScale <= 0f)
					{
						deadScale = 0f;
						enemyMode = EnemyFSMMode.DeadMode;
						currentModeTimeLeft = 2f;
					}
					break;

				case EnemyFSMMode.DeadMode:
					if (currentModeTimeLeft <= 0f)
					{
						// initialize already resets the position and calls setRespawnMode(1f); the
						// calls below override that with 2.
						initialize();
						position = initialPosition;
						anim.setAnimation(Anim.Wait);
						setRespawnMode(2f);
					}
					break;

				// While at least 0.75 remains, adding back this frame's time freezes the countdown
				// for as long as the power-up runs or the player is nearby. For example, a
				// 2-second respawn holds at about 0.75 until both conditions clear.
				case EnemyFSMMode.RespawnMode:
					// Retardo para intentar no salir detrás de las cortinas
					// Solo el primer spawn
					if (currentModeTimeLeft >= 0.75f)
					{
						// Esperar hasta que el jugador oculte el power-up
						// O hasta que el jugador se aleje del punto de respawn
						if (g.partida.powerUpTimeLeft > 0f || playerNearby(5))
							currentModeTimeLeft += g.tordeNoTime.secondsThisFrame;
					}

					if (currentModeTimeLeft <= 0f)
					{
						setFollowPathMode();
					}
					break;

				case EnemyFSMMode.PanicMode:
					if (currentModeTimeLeft <= 0f)
					{
						setFollowPathMode();
					}
					break;
			}
		}

		void crossBoundaryDecision()
		{
			if (this.enemyMode == EnemyFSMMode.FollowPathMode || this.enemyMode == EnemyFSMMode.PanicMode)
			{
				// Reaching a point advances walkPathIndex, wrapping to 0 after the last point, and
				// the next point is targeted in the same call.
				Vector2 v = walkPath[this.walkPathIndex];

				List<Cell> cells;
				FollowPathResult result = this.followPathTo((int)v.X, (int)v.Y, out cells, true);
				if (result == FollowPathResult.ReachedDestination)
				{
					walkPathIndex++;
					if (walkPathIndex >= walkPath.Count())
						walkPathIndex = 0;
					v = walkPath[this.walkPathIndex];
					result = this.followPathTo((int)v.X, (int)v.Y, out cells, true);
				}
			}
		}

		protected override void update2(TordeNoTime kgt)
		{
			currentModeTimeLeft -= kgt.secondsThisFrame;
			this.modeDecision();

			// avanzar-mover-posición
			if (advancingMode())
				position.advance(direction, this);

			// ¿He cruzado una celda?
			if(position.crossedBoundary)
			{
				crossBoundaryDecision();
			}

			// modificar la amimación si fuera necesario
			if (this.anim.isType(Anim.Wait))
				this.anim.setAnimation(Anim.Walk);
		}

		void shaderSetupCallback_DontCallMeDirectly(Effect _effect, DorrarenModel model, string meshName, ref Matrix world)
		{
			var effect = _effect as SkinnedEffect;
			if (effect == null)
				return;

			// Enemigos blancos/verdes
			if (g.partida.powerUpTimeLeft > 0f)
				effect.DiffuseColor = genericGetDiffusePanicColor();
			else
				effect.DiffuseColor = Color.White.ToVector3();

			effect.Alpha = genericGetAlpha();
		}

		public override void render()
		{
			// procesado FSM de la animación
			if (GTools.freezeMode() == false)
				anim.update(g.tordeNoTime.secondsThisFrame);

			// deadScale multiplies the base 0.8 scale, so a dying zombie shrinks from 0.8 to 0,
			// and deadRotation is added to its facing.
			anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix,
				Matrix.CreateScale(0.8f * deadScale) *
				Matrix.CreateRotationY(this.rotation + deadRotation) *
				Matrix.CreateTranslation(position.getVector3()),
				shaderSetupCallback);
		}

		///////
		// Recepción de mensajes

		public override bool customMessageReceiver(GameMessage msg)
		{
			switch (msg)
			{
				// Player eating a powerup
				case GameMessage.EnemyDie:
					// The guard means repeated EnemyDie messages score and play the sound only
					// once per death; the message still reports as handled.
					if (this.enemyMode != EnemyFSMMode.DyingMode && this.enemyMode != EnemyFSMMode.DeadMode)
					{
						this.enemyMode = EnemyFSMMode.DyingMode;
						// No points are given on levels with an infinite power-up.
						if(!g.level.hasInfinitePowerup)
							g.interPartida.score += 100;

						GTools.playAnimalSample();
						g.game.incrementEatenEnemies();
					}
					return true;
			}

			return false;
		}
	}
}
