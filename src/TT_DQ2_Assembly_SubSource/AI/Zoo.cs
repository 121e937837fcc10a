namespace CALNEVEL
{
    using System.Collections.Generic;
    using UnityEngine;

    public class AnimalAlter
    {
        public enum Animal
        {
            Bear,
            Zu,
            Warg,
        }

        public Monster sourceMonster;
        public Animal animal;
        public GenEffect prop;
        public GenEffect faceEffect;
        public GenEffectType faceEffectType;
        public StatusEffectType statusEffectType = StatusEffectType.None;
        public float faceTimeLeft;
        public int clickHP;
        public int currentHP;
        public Bounds bounds;
        public bool dead;

        public static AnimalAlter Create(GenEffectType propType, Animal type, int clickHealth, Dictionary<Animal, AnimalAlter> dic, List<AnimalAlter> list, StatusEffectType statusEffectType, Monster source)
        {
            AnimalAlter newAlter = null;
            //  find props of type
            List<GenEffect> props = Game.GetCurrentPropsOfType(propType);

            if (props.Count > 0)
            {
                newAlter = new AnimalAlter();
                newAlter.sourceMonster = source;
                newAlter.statusEffectType = statusEffectType;
                newAlter.animal = type;
                newAlter.prop = props[0];
                newAlter.clickHP = clickHealth;
                newAlter.bounds = newAlter.prop.Sprite_SpriteRenderer.bounds;

                newAlter.prop.AddRandomClips();
                newAlter.PlayIdleAnim();

                dic.Add(newAlter.animal, newAlter);
                list.Add(newAlter);
            }
            else
            {
#if UNITY_EDITOR
                Debug.LogError($"couldn't find prop of type {propType} to use as {type}!", source);
#endif
            }

            return newAlter;
        }

        public void CheckPlayerClick()
        {
            if (Game.ClickingWithinBounds(bounds, out Vector2 playerClickPos))
            {
                Game.CreateLargeDustParticles(3, playerClickPos, playerClickPos.AddY(-1f), 1f, 30f, 0.8f, true);
                CameraController.TinyScreenShake();
                currentHP -= 1;
                if (currentHP <= 0)
                {
                    dead = true;
                    PlayIdleAnim();
                }
            }
        }

        public void SetFaceAndTimeLeft(GenEffect faceEffect)
        {
            if (this.faceEffect != null)
            {
                GenEffect.IfNotNullKill(ref this.faceEffect);
            }

            this.faceEffect = faceEffect;

            StatusEffect effect = statusEffectType != StatusEffectType.None ? new StatusEffect(statusEffectType, sourceMonster, sourceMonster.level) : null;

            if (effect != null)
            {
                sourceMonster.AddStatusEffect(effect);
            }

            faceTimeLeft = effect != null ? effect.totalDuration : 0f;
            faceEffectType = faceEffect.currentDef.type;
            faceEffect.GenEffect_T.position = prop.GenEffect_T.position.SetY(bounds.max.y);
            faceEffect.PlayClipIndex(3, 0, delegate { faceEffect.PlayClipIndex(4); });
        }

        public void Tick(float dt)
        {
            if (Game.DecrementTimer(ref faceTimeLeft, dt))
            {
                if (faceEffect != null)
                {
                    faceEffect.PlayClipIndex(1, 0, delegate {GenEffect.IfNotNullKill(ref faceEffect); } );
                }
            }
        }

        public void PlayIdleAnim()
        {
            PlayAnimIndex(0);
        }

        public void PlayActiveAnim()
        {
            dead = false;
            currentHP = clickHP;
            PlayAnimIndex(1);
        }

        private void PlayAnimIndex(int index)
        {
            if (prop != null)
            {
                prop.PlayClipIndex(index);
            }
        }

        public void Kill()
        {
            GenEffect.IfNotNullKill(ref prop);
        }
    }

    [System.Serializable]
    public class MovingHazardArgs
    {
        public GenEffectType type;
        public Vector2 damageBox;
        public Vector2 damageOffset;
        public float moveSpeed;
        public bool comesBack;
    }

    public class MovingHazard
    {
        public MovingHazardArgs args;
        public Transform transform;
        public GenEffect visual;
        public bool dealtDamage;
        public Vector2 endPos;
        public Vector2 startPos;
        public bool dead;
        public bool goingBack;
        public bool atEnd;
        public Bounds damageBounds;
        public DamageData damageData;
        public StatusEffect statusEffect;

        public MovingHazard(MovingHazardArgs args, DamageData damage, Vector2 startPos, Vector2 endPos, StatusEffect statusEffect = null)
        {
            this.statusEffect = statusEffect;
            this.args = args;
            this.endPos = endPos;
            this.startPos = startPos;
            damageData = damage;

            visual = Game.CreateGenEffect(startPos, args.type);
            transform = visual.GenEffect_T;

            damageBounds = new Bounds(transform.position.AddOffset(args.damageOffset), args.damageBox);
        }

        public static void TickList(List<MovingHazard> hazards, float dt, Monster monster)
        {
            if (!monster.IsAlive() && hazards.Count > 0)
            {
                KillList(hazards);
                return;
            }

            for (int i = hazards.Count - 1; i >= 0; i--)
            {
                MovingHazard hazard = hazards[i];

                hazard.Tick(dt);

                if (hazard.dead)
                {
                    hazard.Kill();
                    hazards.RemoveAt(i);
                }
            }
        }

        public static void KillList(List<MovingHazard> hazards)
        {
            for (int i = 0; i < hazards.Count; i++)
            {
                hazards[i].Kill();
            }

            hazards.Clear();
        }

        public void Tick(float dt)
        {
            //  move
            transform.position = Vector2.MoveTowards(transform.position, endPos, dt * args.moveSpeed);

            //  check damage
            damageBounds = damageBounds.SetCenter(transform.position.AddOffset(args.damageOffset));
            if (Vector2.Distance(transform.position, endPos) <= 0.01f)
            {
                if (args.comesBack && !goingBack)
                {
                    atEnd = true;
                }
                else
                {
                    dead = true;
                }
            }

            if (!dealtDamage && damageBounds.Intersects(Game.player.Player_CircleCollider2D.bounds))
            {
                if (damageData != null)
                {
                    Game.player.TakeDamage(damageData);
                }

                if (statusEffect != null)
                {
                    Game.player.AddStatusEffect(statusEffect);
                }

                dealtDamage = true;
            }
        }

        public void GoHome()
        {
            if (args.comesBack)
            {
                if (atEnd)
                {
                    goingBack = true;
                    endPos = startPos;
                    transform.localScale = transform.localScale.SetY(-1f);
                    dealtDamage = false;
                }
            }
        }

        public void Kill()
        {
            visual.Kill();
        }
    }
}
