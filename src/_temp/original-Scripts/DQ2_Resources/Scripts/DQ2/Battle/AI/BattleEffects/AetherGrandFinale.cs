/*
 * Plays a staged visual sequence on the player with no damage: a white flash fades in, the aether
 * sprite fades in, orbs appear one at a time and circle it, hang around, rise away, then a second
 * flash and a fade out end the effect. The constructor creates every sprite fully transparent or
 * hidden and starts PlayStagesCR, which moves through the sequence and sets the stage field. Tick
 * reads stage each frame to decide how the orbs move. While stage is 2 or lower the orbit point
 * follows the aether sprite; in stage 3 the coroutine drives it through UpdateOrbitPoint; from
 * stage 4 the orbs are no longer placed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{
    public class AetherGrandFinale : BattleEffect
    {
        GenEffect _aetherEffect;
        GenEffect _aetherWhiteEffect;
        /// <summary>
        /// Parallel to _orbPositions by index: Tick places _orbs[i] at _orbPositions[i].
        /// </summary>
        GenEffect[] _orbs;
        List<Vector3> _orbPositions;

        /// <summary>
        /// Starts at 0 and is later set to 2, 3 and 4 by PlayStagesCR; it is never 1.
        /// </summary>
        private int stage;
        /// <summary>
        /// Number of orbs activated so far by CirclesAppearCR, which also uses it as the index of
        /// the next orb to show.
        /// </summary>
        private int orbCount;
        private float orbRotation;

        private GrandFinaleData _grandFinaleData;
        /// <summary>
        /// Centre of the orb ring. Tick copies it from the aether sprite up to stage 2, and the
        /// exit move writes it in stage 3.
        /// </summary>
        private Vector3 _orbsOrbitPoint;

        public AetherGrandFinale(Player playerSource, int level, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectGrandFinale)
        {
            _aetherEffect = Game.CreateGenEffect(playerSource.transform.position, GenEffectType.GrandFinaleAether, -1, playerSource.transform);
            _aetherWhiteEffect = Game.CreateGenEffect(playerSource.transform.position, GenEffectType.GrandFinaleAetherWhite);

            // Both sprites start transparent so the opening fades in PlayStagesCR begin from
            // nothing.
            _aetherEffect.Sprite_SpriteRenderer.color = Colors.WHITE_CLEAR;
            _aetherWhiteEffect.Sprite_SpriteRenderer.color = Colors.WHITE_CLEAR;

            _grandFinaleData = Game.Def.battleEffectDefs.grandFinaleData;
            _orbs = new GenEffect[_grandFinaleData.numberOfOrbs];

            _aetherWhiteEffect.instSortOrderOffset = 3000;

            for (int i = 0; i < _orbs.Length; i++)
            {
                _orbs[i] = Game.CreateGenEffect(playerSource.transform.position, GenEffectType.GrandFinaleOrb);
                // Orbs stay hidden until CirclesAppearCR turns them on one at a time.
                _orbs[i].gameObject.SetActive(false);
            }

            // Tick reads one position per orb by index, so the list needs numberOfOrbs entries
            // before the first Tick. That is why it is created with that capacity and then filled.
            _orbPositions = new List<Vector3>(_grandFinaleData.numberOfOrbs);

            _orbPositions.FillToCapacity();
            // The whole sequence runs in this coroutine, which calls Cleanup itself when the fade
            // out ends.
            Game.StartCR(PlayStagesCR());

            Audio.PlaySequence(Game.def.battleEffectDefs.grandFinaleData.soundSequence);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            if (_aetherEffect != null)
            {
                _aetherEffect.Kill();
            }

            if (_aetherWhiteEffect != null)
            {
                _aetherWhiteEffect.Kill();
            }

            if (_orbs != null)
            {
                for (int i = 0; i < _orbs.Length; i++)
                {
                    _orbs[i].Kill();
                }
            }
        }

        public override void Tick(float dt)
        {
            // Orbs are positioned only until stage 4, when they are hidden.
            if (stage < 4)
            {
                // Stage 3 is excluded so the rising orbit point set by the exit move is not
                // overwritten from the aether sprite.
                if (stage <= 2)
                {
                    _orbsOrbitPoint = _aetherEffect.Sprite_T.position;
                }

                // Positions are recomputed every frame from the orbit point, orbitRadius and the
                // growing orbRotation, so the ring both turns and follows the orbit point.
                Game.GetCirclePositions(_orbPositions, _orbsOrbitPoint, _grandFinaleData.orbitRadius, orbRotation);

                for (int i = 0; i < _orbs.Length; i++)
                {
                    _orbs[i].transform.position = _orbPositions[i];
                }

                // Rotation grows with frame time: an orbitSpeed of 2 adds 1 over half a second.
                orbRotation += _grandFinaleData.orbitSpeed * dt;
            }

            // The white copy is aligned with the aether effect at both the root and the sprite, so
            // the flash always covers it exactly.
            _aetherWhiteEffect.transform.position = _aetherEffect.transform.position;
            _aetherWhiteEffect.Sprite_T.position = _aetherEffect.Sprite_T.position;
        }

        private IEnumerator PlayStagesCR()
        {
            yield return Coroutines.Fade(
                _aetherWhiteEffect.Sprite_SpriteRenderer,
                0,
                1,
                _grandFinaleData.flashInLength);

            yield return Coroutines.Fade(
                _aetherEffect.Sprite_SpriteRenderer,
                0,
                1,
                _grandFinaleData.fadeInLength);

            // Once the aether sprite is fully shown, the white flash is hidden and moved behind
            // it, ready for the flash out.
            _aetherWhiteEffect.Sprite_SpriteRenderer.color = Colors.WHITE_CLEAR;
            _aetherWhiteEffect.instSortOrderOffset = -3000;

            // Stage 2 keeps the ring centred on the aether sprite while the orbs appear one after
            // another.
            stage = 2;
            yield return CirclesAppearCR();

            // Holds the full ring for orbHangoutLength, with Game.NotPaused passed to the wait.
            yield return new WaitUntil(_grandFinaleData.orbHangoutLength, Game.NotPaused);

            stage = 3;

            // Moves the orbit point straight up by orbExitYPoint, passing each step to
            // UpdateOrbitPoint so Tick carries the ring along.
            yield return Coroutines.Move(
                UpdateOrbitPoint,
                _orbsOrbitPoint,
                _orbsOrbitPoint + Vector3.up * _grandFinaleData.orbExitYPoint,
                _grandFinaleData.orbExitLength,
                _grandFinaleData.orbExitCurve,
                speedRelativeToDistance: true);

            // From here Tick stops moving the orbs, and they are hidden.
            stage = 4;

            for (int i = 0; i < _orbs.Length; i++)
            {
                _orbs[i].gameObject.SetActive(false);
            }

            yield return Coroutines.Fade(
                _aetherWhiteEffect.Sprite_SpriteRenderer,
                0,
                1,
                _grandFinaleData.flashOutLength);

            // The aether sprite is cleared while the white flash covers it, so the fade out shows
            // only the white effect vanishing.
            _aetherEffect.Sprite_SpriteRenderer.color = Color.clear;

            yield return Coroutines.Fade(
                _aetherWhiteEffect.Sprite_SpriteRenderer,
                1,
                0,
                _grandFinaleData.fadeOutLength);
      
            Cleanup();
        }

        private void UpdateOrbitPoint(Vector3 spot)
        {
            _orbsOrbitPoint = spot;
        }

        private IEnumerator CirclesAppearCR()
        {
            while (orbCount < _grandFinaleData.numberOfOrbs)
            {
                _orbs[orbCount].gameObject.SetActive(true);
                orbCount++;
                // Spaces the orbs evenly over orbAppearLength. For example, 1 second and 5 orbs
                // gives 0.2 seconds between orbs.
                yield return new WaitForSeconds(_grandFinaleData.orbAppearLength / _grandFinaleData.numberOfOrbs);
            }
        }
    }
}
