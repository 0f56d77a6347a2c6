/*
 * Drives one networked grid character under Fusion. On spawn it attaches movement, attack and
 * special action components chosen from type ids, and it loads animation clips, with optional
 * overrides from an asset bundle. On the state authority it also builds the entry and encore
 * handlers, the aura and the buff-driven stats. Gameplay calls such as AttackAnimation or
 * HurtAnimation raise networked counters, and Render turns each rise since the last frame into an
 * animator trigger on every peer. Buffs are held twice, as a networked Buffs array of ids and as a
 * server-side list of Buff objects, which ApplyBuff and RemoveBuff keep in step.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Fusion;

public partial class WelbevexCharacterController : NetworkBehaviour, IHealthSystem, IFactionSystem, IStaminaSystem, ICharacter, IBuffSystem, IStatusEffectSystem, IAuraSystem, IEntryEncoreSystem
{
     public int ReplenishStaminaModifier { get; set; }

     /// <summary>
     /// Refills stamina to the current maximum. SetMaxStamina does not touch CurrentStamina, so
     /// after lowering the max, current stamina stays above it until this method or
     /// SetCurrentStamina runs.
     /// </summary>
     public void ReplenishStamina()
     {
          CurrentStamina = MaxStamina;
     }

     public void SetMaxStamina(int value)
     {
          MaxStamina = value;
     }

     public void SetCurrentStamina(int value)
     {
          CurrentStamina = value;
     }

     /// <summary>
     /// Maps each action slot to a list whose first element is the action used. Spawned fills at
     /// most one entry per slot. A slot whose type id resolves to no type is left out of the
     /// dictionary rather than set to null.
     /// </summary>
     public Dictionary<ActionKeys, List<IWelbevexAction>> Actions { get; set; }

     /// <summary>
     /// Runs on every peer when the networked object appears. Action components and animation setup
     /// are created on all peers. Entry, encore, aura, buff stats and event hooks are created only
     /// where this peer has state authority, so those fields stay unset elsewhere.
     /// </summary>
     public override void Spawned()
     {
          Actions = new Dictionary<ActionKeys, List<IWelbevexAction>>();

          var movementType = IMovementAction.GetMovementType(MovementType);
          if (movementType != null)
          {
               // The component is added at runtime, so each character carries only the movement
               // behaviour its MovementType selects; Setup hands it this controller.
               var movement = gameObject.AddComponent(movementType) as IMovementAction;
               movement.Setup(this);
               Actions[ActionKeys.MOVEMENT] = new List<IWelbevexAction> { movement };
          }

          var attackType = IAttackAction.GetAttackType(AttackType);
          if (attackType != null)
          {
               var attack = gameObject.AddComponent(attackType) as IAttackAction;
               attack.Setup(this);
               Actions[ActionKeys.ATTACK] = new List<IWelbevexAction> { attack };
          }



          var specialType = ISpecialAction.GetSpecialType(SpecialType);
          if (specialType != null)
          {
               var special = gameObject.AddComponent(specialType) as ISpecialAction;
               special.Setup(this);
               Actions[ActionKeys.SPECIAL] = new List<IWelbevexAction> { special };
          }

          // Clips must be mapped before any of the *Animation methods or the death coroutine read
          // lengths from clipInformation.
          SetupAnimations();
          // Seeding the last-seen counters with the current networked values stops a peer that
          // spawns late from firing triggers for actions that happened earlier. Render fires only
          // on increases past these values.
          _lastVisibleAttack = AttackCount;
          _lastVisibleHurt = HurtCount;
          _lastVisibleSpecial = SpecialCount;
          _lastVisibleEntry = EntryCount;
          _lastVisibleEncore = EncoreCount;

          // Reading renderer.material creates a per-renderer material instance, so the outline
          // colour changes on this character only, not on other objects that share the material.
          var shaderRenderers = this.transform.GetComponentsInChildren<Renderer>();
          foreach (Renderer renderer in shaderRenderers)
          {
               renderer.material.SetColor("_OutlineColor", characterColor);
          }

          if (HasStateAuthority == true)
          {

               Type entryType = IEntry.GetEntryType(EntryId);
               if (entryType == null)
               {
                    Debug.LogError("Entry is null, character will TPOSE");
               }
               // When no type matches EntryId, the error is logged and Entry_Null is created
               // instead. This means entryAction is set on the authority even for an unknown id.
               entryAction = Activator.CreateInstance(entryType ?? typeof(Entry_Null)) as IEntry;
               entryAction.Setup(this);

               Type encoreType = IEncore.GetEncoreType(EncoreId);
               // Encore is optional. With no matching type, encoreAction stays null and the Encore
               // trigger methods return early.
               if(encoreType != null)
               {
                    encoreAction = Activator.CreateInstance(encoreType) as IEncore;
                    encoreAction.Setup(this);
               }


               //ok this is ugly
               InitializeAura();

               // Stats are computed once from the current buff list before the handler is
               // attached; every later buff change recomputes them through OnBuffListChanged.
               UpdateCharacterFromBuffs();
               OnBuffListChanged += WelbevexCharacterController_OnBuffListChanged;

               // The handler is subscribed only when a gameplay controller exists;
               // CharacterDestroy unsubscribes it before despawn.
               if(MainGameplayController.Instance != null) MainGameplayController.Instance.OnAnimationsResolve += UpdateUI_OnAnimationResolve;

               RPC_UpdateCharacterInterface();
               //update a character UI when new character runner simulation starts
          }


     }

     /// <summary>
     /// Runs after each round of animations resolves. It first refreshes the UI on all peers. If
     /// Damage has marked this character dead and the Death flag is not yet set, it sets the flag
     /// and queues the death coroutine, which waits the death clip length before CharacterDestroy.
     /// The Death check prevents a second queue when FinalHurtAnimation has already started one.
     /// </summary>
     private void UpdateUI_OnAnimationResolve(object o, EventArgs e)
     {
          RPC_UpdateCharacterInterface();

          if (deathStatus == DeathStatus.None) return;
          if (Death == true)
          {
               return;
          }
          switch (deathStatus)
          {
               case DeathStatus.Dead:
                    Death = true;
                    MainGameplayController.Instance.EnqueueConcurrentAnimation(DeathAnimation(clipInformation["Death Generic"].length));
                    break;

          }
     }

     /// <summary>
     /// Sent by the state authority to all peers, itself included, so every OnUpdateCharacterUI
     /// listener refreshes from the same call.
     /// </summary>
     [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
     public void RPC_UpdateCharacterInterface()
     {
          OnUpdateCharacterUI?.Invoke(this, EventArgs.Empty);
     }

     public event EventHandler OnUpdateCharacterUI;

     /// <summary>
     /// An aura is created only when CurrentAuraId is non-zero; otherwise CurrentAura is left
     /// unset.
     /// </summary>
     private void InitializeAura()
     {
          if (((IAuraSystem)this).HasAura() == true)
          {
               Aura aura = Aura.InstantiateAura(CurrentAuraId, this);
               ((IAuraSystem)this).CurrentAura = aura;
          }
     }

     /// <summary>
     /// Runs every rendered frame on every peer. Walking and Death are mirrored straight into
     /// animator bools. One-shot actions travel as networked counters, and a trigger fires only
     /// when its counter has grown since the last frame. Example: AttackCount goes from 3 to 4, so
     /// Attack is triggered and _lastVisibleAttack becomes 4. If it jumps from 3 to 5 within one
     /// frame, Attack still fires only once.
     /// </summary>
     public override void Render()
     {

          welbevexAnimator.SetBool("Move", Walking);
          // Root motion is applied during idle and action clips and switched off while the walk
          // bool is set.
          SetRootMotion(!Walking);

          welbevexAnimator.SetBool("Death", Death);


          if (AttackCount > _lastVisibleAttack)
          {
               welbevexAnimator.SetTrigger("Attack");
          }
          // The stored value is overwritten even when the counter went down, so a lower value
          // resyncs without firing a trigger.
          _lastVisibleAttack = AttackCount;



          if (SpecialCount > _lastVisibleSpecial)
          {
               welbevexAnimator.SetTrigger("Special");
          }
          _lastVisibleSpecial = SpecialCount;



          if (HurtCount > _lastVisibleHurt)
          {
               welbevexAnimator.SetTrigger("Hurt");
          }
          _lastVisibleHurt = HurtCount;

          if (EntryCount > _lastVisibleEntry)
          {
               welbevexAnimator.SetTrigger("Entry");
          }
          _lastVisibleEntry = EntryCount;

          if (EncoreCount > _lastVisibleEncore)
          {
               welbevexAnimator.SetTrigger("Encore");
          }
          _lastVisibleEncore = EncoreCount;

     }

     /// <summary>
     /// Returns the first action in the slot, or null if Spawned never filled it. GetValueOrDefault
     /// falls back to a one-element list holding null, so [0] does not throw for a missing key,
     /// although the error is still logged.
     /// </summary>
     public IWelbevexAction GetAction(ActionKeys action)
     {
          if (!Actions.ContainsKey(action))
          {
               UnityEngine.Debug.LogError("Unit doesn't have that action attached. This shouldnt be possible. If unit doesn't have a certain action it will be null");
          }
          return Actions.GetValueOrDefault(action, new List<IWelbevexAction> { null })[0];
     }

     /// <summary>
     /// True only if Spawned attached a special component. A missing slot resolves to null through
     /// GetAction, which also logs an error.
     /// </summary>
     public bool HasSpecialAction()
     {
          return GetAction(ActionKeys.SPECIAL) != null;
     }

     public GridPosition GetGridPosition()
     {
          // Copies the networked GridPositionFusion coordinates into a plain GridPosition value.
          return new GridPosition(this.CurrentPosition.X, this.CurrentPosition.Y);
     }

     public void SetGridPosition(GridPositionFusion newPosition)
     {
          CurrentPosition = newPosition;
     }

     public IEntry GetEntryAction()
     {
          return entryAction;
     }
     public IEncore GetEncoreAction()
     {
          return encoreAction;
     }


     public event EventHandler<HealthEventArgs> OnHealthChange;
     public event EventHandler<DeathEventArgs> OnHealthDeath;

     /// <summary>
     /// Server-side Buff objects, added by ApplyBuff only on the state authority; each one records
     /// the networked Buffs slot it occupies.
     /// </summary>
     public List<Buff> ServerBuffList => serverBuffList;
     private readonly List<Buff> serverBuffList = new();

     public event EventHandler OnBuffListChanged;


     Aura IAuraSystem.CurrentAura { get; set; }
     bool IAuraSystem.HasAura()
     {
          // Zero is the no-aura id.
          return CurrentAuraId != 0;
     }

     public int EntryId { get; set; }
     public int EncoreId { get; set; } = 0;

     /// <summary>
     /// Only the state authority may add buffs. It claims the first slot in the networked Buffs
     /// array whose BuffId is 0 and writes the id there so peers see it. It then creates the Buff
     /// object tied to that same index, adds it to ServerBuffList, and raises OnBuffListChanged to
     /// recompute stats. It returns null without authority or when no slot is free. Example: slots
     /// [5, 0, 7, 0] with buffId 9 use index 1 and give [5, 9, 7, 0].
     /// </summary>
     public Buff ApplyBuff(int buffId)
     {
          if (HasStateAuthority == false)
          {
               Debug.LogError("Non-state attempting to apply buffs");
               return null;
          }
          //only a state authority can do these actions
          //in theory, knowledge of states will happen first on host, but then it checks in other buffs can be done
          //check for avaiable networkBuff index

          var currentBuffArray = Buffs.ToArray();

          // -1 means no free slot was found; a BuffId of 0 marks an empty slot.
          int availableBuffIndex = -1;
          for (int i = 0; i < currentBuffArray.Length; i++)
          {
               if (currentBuffArray[i].BuffId == 0)
               {
                    availableBuffIndex = i;
                    break;
               }
          }
          if (availableBuffIndex == -1)
          {
               Debug.LogError("Buff Array is at full capacity. Unable to add another buff to this unit");
               return null;
          }

          Debug.Log($"Applying server-synched-buff on index: {availableBuffIndex} with buff id {buffId}");
          Buffs.Set(availableBuffIndex, new NetworkedBuff(buffId));

          Debug.Log($"Applying server-buff on buff index: {availableBuffIndex}");
          Buff buff = Buff.InstantiateBuff(this, buffId, availableBuffIndex);
          ServerBuffList.Add(buff);

          OnBuffListChanged?.Invoke(this, EventArgs.Empty);
          //INITIAL BUFFS ONLY WORK WITH NETWORKED LIST, OTHERWISE IT ONLY WORKS AFTER A SECOND TIME. BUT BUFF EXISTS ON SERVER LIST BEFOREHAND

          return buff;
     }
     /// <summary>
     /// Clears networked slot index, then drops the one server Buff whose BuffIndex matches it. It
     /// returns early with an error if the slot is already empty. If zero or several server buffs
     /// claim the index, the networked slot is already cleared but ServerBuffList is left unchanged
     /// and no change event fires.
     /// </summary>
     public void RemoveBuff(int index)
     {
          if (Buffs.Get(index).BuffId == 0)
          {
               UnityEngine.Debug.LogError("Attempting to remove buff, but synchronized buff is already id=0 (blank). Something wrong here");
               return;
          }

          //remove from own
          Buffs.Set(index, new NetworkedBuff(0));

          //remove from server

          var matchingBuffs = ServerBuffList.Where((Buff b) => b.BuffIndex == index).ToArray();
          if (matchingBuffs.Length == 1) { }
          else if (matchingBuffs.Length > 1) { UnityEngine.Debug.LogError("More than 1 buff with that index, not sure which to remove, ERROR"); return; }
          else if (matchingBuffs.Length < 1) { UnityEngine.Debug.LogError("No buff with that index found in server-side buff list, ERROR"); return; }

          ServerBuffList.Remove(matchingBuffs[0]);
          OnBuffListChanged?.Invoke(this, EventArgs.Empty);
     }

     /// <summary>
     /// Removes each buff whose BuffApplierType is the enum default and steps past all others. i
     /// advances only past a kept buff. After RemoveBuff the same index is checked again, so the
     /// loop depends on that call taking the buff out of serverBuffList and shifting the next one
     /// into position i.
     /// </summary>
     public void RemoveAllBuffs()
     {
          int i = 0;
          while (serverBuffList.Count > i)
          {
               if (serverBuffList[i].BuffApplierType != default(BuffApplier)) //do not remove innate, its probably aura
               {
                    i++;
                    continue;
               }
               serverBuffList[i].RemoveBuff();
          }
     }
     /// <summary>
     /// Returns every networked slot index holding buffId, in ascending order, or an empty array if
     /// none holds it; passing 0 returns the empty slots.
     /// </summary>
     public int[] FindBuffPrimitive(int buffId)
     {
          List<int> indexes = new List<int>();
          for (int i = 0; i < Buffs.Length; i++)
          {
               if (Buffs[i].BuffId == buffId)
               {
                    indexes.Add(i);
                    continue;
               }
          }
          return indexes.ToArray();
     }

     
     private void WelbevexCharacterController_OnBuffListChanged(object sender, EventArgs e)
     {
          UpdateCharacterFromBuffs();
     }

     /// <summary>
     /// Rebuilds derived stats from scratch on every call. Numeric stats start at their base values
     /// and add each matching buff's modifier. Each status flag starts false and becomes true if
     /// any buff of its kind reports it. Because every run starts from base, removing a buff undoes
     /// its effect on the next run. Example: base damage 10 with AttackDamageBuff modifiers +3 and
     /// -1 gives AttackDamage 12.
     /// </summary>
     private void UpdateCharacterFromBuffs()
     {
          ICharacter characterStats = this;
          var snareableStats = this as IStatusEffectSystem;

          int AttackDamageMod = characterStats.BaseAttackDamage;
          int AttackRangeMod = characterStats.BaseAttackRange;
          int MovementRangeMod = 0;

          //neg statuses
          bool Snare = false;
          bool Disarm = false;
          bool Untargetable = false;
          bool NegStatusImmunity = false;


          bool MoveActionBlock = false;
          bool AttackActionBlock = false;
          bool SpecialActionBlock = false;
          bool MovementCounterBuffer = false;
          bool AttackCounterBuffer = false;
          bool SpecialCounterBuffer = false;


          foreach (var buff in ServerBuffList)
          {
               // Type patterns pick the buff kind. A buff matching none of them is logged as an
               // error and adds nothing, while Secret is skipped with only a plain log.
               switch (buff)
               {
                    case AttackDamageBuff b:
                         AttackDamageMod += b.AttackDamageModifier;
                         break;
                    case AttackRangeBuff b:
                         AttackRangeMod += b.AttackRangeModifier;
                         break;
                    case SnareBuff b:
                         Snare = Snare || b.IsSnared;
                         break;
                    case UntargetableBuff b:
                         Untargetable = Untargetable || b.IsUntargetable;
                         break;
                    case MoveActionBlockCharacter b:
                         MoveActionBlock = MoveActionBlock || b.IsMoveActionBlockedCharacter;
                         break;
                    case AttackActionBlockCharacter b:
                         AttackActionBlock = AttackActionBlock || b.IsAttackActionBlockedCharacter;
                         break;
                    case SpecialActionBlockCharacter b:
                         SpecialActionBlock = SpecialActionBlock || b.IsSpecialActionBlockedCharacter;
                         break;
                    case MovementCounterBuff b:
                         MovementCounterBuffer = MovementCounterBuffer || b.IsMovementCountered;
                         break;
                    case AttackCounterBuff b:
                         AttackCounterBuffer = AttackCounterBuffer || b.IsAttackCountered;
                         break;
                    case SpecialCounterBuff b:
                         SpecialCounterBuffer = SpecialCounterBuffer || b.IsSpecialCountered;
                         break;
                    case Secret:
                         UnityEngine.Debug.Log("Buff is a secret, continuing to next");
                         break;
                    default:
                         UnityEngine.Debug.LogError("That buff is not a recognized type, major error here");
                         break;
               }
          }

          characterStats.AttackDamage = AttackDamageMod;
          characterStats.AttackRange = AttackRangeMod;
          // MovementRangeMod is not changed by any buff case, so movement range equals the base
          // range.
          characterStats.MovementRange = characterStats.BaseMovementRange + MovementRangeMod;

          snareableStats.Untargetable = Untargetable;

          // Immunity forces Snared and Disarmed to false whatever the buffs say.
          if (NegStatusImmunity)
          {
               snareableStats.AllNegativeStatusImmune = true;
               snareableStats.Snared = false;
               snareableStats.Disarmed = false;
          }
          else
          {
               snareableStats.Snared = Snare && !NegStatusImmunity;
               snareableStats.Disarmed = Disarm;
          }

          characterStats.MovementBlockedCharacter = MoveActionBlock;
          characterStats.AttackBlockedCharacter = AttackActionBlock;
          characterStats.SpecialBlockedCharacter = SpecialActionBlock;

          snareableStats.MovementCountered = MovementCounterBuffer;
          snareableStats.AttackCountered = AttackCounterBuffer;
          snareableStats.SpecialCountered = SpecialCounterBuffer;

          // Every recompute refreshes the UI on all peers.
          RPC_UpdateCharacterInterface();
     }

     /// <summary>
     /// Authority-side death marker set by Damage. The networked Death flag is set only later, when
     /// animations resolve or FinalHurtAnimation runs, so the death clip follows the hit instead of
     /// cutting it off.
     /// </summary>
     private DeathStatus deathStatus = DeathStatus.None;

     /// <summary>
     /// Acts only on the authority, and health may drop below zero. The first time health reaches 0
     /// or less, the character is removed from the grid and OnHealthDeath fires with this character
     /// and its input authority as owner. deathStatus then becomes Dead, so later hits skip this
     /// branch. Example: 5 health taking 8 damage leaves -3 and triggers death once.
     /// </summary>
     public void Damage(int DamageTaken)
     {
          if (HasStateAuthority == false) { return; }

          CurrentHealth -= DamageTaken;

          HealthEventArgs args = new HealthEventArgs();
          OnHealthChange?.Invoke(this, args);

          if (CurrentHealth <= 0 && deathStatus != DeathStatus.Dead)
          {
               MainGameplayController.Instance.DespawnCharacterFromGrid(this.GetGridPosition());
               DeathEventArgs deathArgs = new DeathEventArgs();
               deathArgs.CharacterReference = this;
               deathArgs.Owner = Object.InputAuthority;
               OnHealthDeath?.Invoke(this, deathArgs);
               deathStatus = DeathStatus.Dead;
          }
     }

     /// <summary>
     /// Final teardown after the death clip. It unsubscribes the resolve handler before asking the
     /// gameplay controller to despawn the object, so the despawned character gets no further
     /// callbacks.
     /// </summary>
     private void CharacterDestroy()
     {
          MainGameplayController.Instance.OnAnimationsResolve -= UpdateUI_OnAnimationResolve;
          MainGameplayController.Instance.DespawnCharacterFinal(Object);
     }

     public float GetCurrentHealth()
     {
          // Clamps overkill for display; e.g. -3 health reads as 0.
          return Mathf.Max(0, CurrentHealth);
     }

     public float GetHealthNormalized()
     {
          // Uses raw CurrentHealth, so the result goes negative after overkill; e.g. -3 of 20
          // gives -0.15.
          return (float)CurrentHealth / CurrentMaxHealth;
     }

     /// <summary>
     /// Capped at CurrentMaxHealth; e.g. 18 of 20 healed by 5 ends at 20.
     /// </summary>
     public void Heal(int HealAmount)
     {
          if (HasStateAuthority == false) { return; }

          CurrentHealth += HealAmount;
          if (CurrentHealth > CurrentMaxHealth) CurrentHealth = CurrentMaxHealth;

          HealthEventArgs args = new HealthEventArgs();
          OnHealthChange?.Invoke(this, args);
     }

     [SerializeField] private Renderer characterRenderer;
     [SerializeField] private WelbevexInterfaceController interfaceController;
     [SerializeField] private NetworkTransform welbevexNetworkTransform;
     /// <summary>
     /// defaultClipMap holds the fallback clip for each generic key. clipInformation holds the clip
     /// actually in use per key, and the *Animation methods and the death coroutine read their
     /// lengths from it.
     /// </summary>
     private Dictionary<string, AnimationClip> defaultClipMap = new Dictionary<string, AnimationClip>();
     private Dictionary<string, AnimationClip> clipInformation = new Dictionary<string, AnimationClip>();

     [SerializeField] private Transform welbevexModel;
     [SerializeField] private Animator welbevexAnimator;
     //updated to apply to all turn based games - keyword is "Generic". On custom .ab, prep animations using those keywords
     [SerializeField] private AnimationClip[] defaultClipRefs;

     /// <summary>
     /// Needs defaultClipRefs to hold at least seven clips in the fixed order below. Every key
     /// starts with its default clip. If the character's card data names an asset bundle, clips
     /// from it replace the Move, Attack, Special and Idle entries, chosen by the first three
     /// letters of each clip name. An AnimatorOverrideController built from the current controller
     /// is then installed so the animator plays them.
     /// </summary>
     private void SetupAnimations()
     {
          defaultClipMap["Idle Generic"] = defaultClipRefs[0];
          defaultClipMap["Move Generic"] = defaultClipRefs[1];
          defaultClipMap["Attack Generic"] = defaultClipRefs[2];
          defaultClipMap["Special Generic"] = defaultClipRefs[3];
          defaultClipMap["Hurt Generic"] = defaultClipRefs[4];
          defaultClipMap["Death Generic"] = defaultClipRefs[5];
          defaultClipMap["Entry Generic"] = defaultClipRefs[6];

          foreach (var kvp in defaultClipMap) //right now just making sure stuff gets defaulted
          {
               clipInformation[kvp.Key] = kvp.Value; //if not overriden, simple set = default animation
          }

          CardModel characterData = CardModel.GetCardData(CharacterId);
          //i guess this is what having a model database looks like here

          if (characterData.AnimationAssetBundle == "")
          {
               Debug.Log("No animation asset bunble override provided, not setting up custom animations");
               return;
          }

          //it looks like a asset bundle copy of all the resources are req

          var myBundle = AssetBundle.LoadFromFile(characterData.AnimationAssetBundle); //the desired animaton override .ab

          // Clips are loaded before Unload(false), which releases the bundle but keeps already
          // loaded assets usable.
          AnimationClip[] loadedAssets = myBundle.LoadAllAssets<AnimationClip>();
          myBundle.Unload(false);

          Debug.Log("LOADED ANIMATIONS COUNT: " + loadedAssets.Count().ToString());
          //new overitden map for animator controller
          //must check for keys - assume keys will be present


          AnimatorOverrideController overrideController = new AnimatorOverrideController(welbevexAnimator.runtimeAnimatorController);
          // Sized to the controller's override count, then filled by GetOverrides with one pair
          // per original clip.
          var anims = new AnimationClipOverrides(overrideController.overridesCount);

          overrideController.GetOverrides(anims);

          // Default clips are written in by name first. A key takes effect only if the base
          // controller has a clip with exactly that name.
          foreach (var pair in defaultClipMap)
          {
               anims[pair.Key] = pair.Value;
          };

          foreach (var clip in loadedAssets)
          {
               // Substring(0, 3) requires clip names at least three characters long. Example:
               // "ATK_swing" maps to Attack Generic, while an unknown prefix maps to an empty key
               // and the clip is skipped.
               string key = clip.name.Substring(0, 3) switch
               {
                    "MOV" => "Move Generic",
                    "ATK" => "Attack Generic",
                    "SPC" => "Special Generic",
                    "IDL" => "Idle Generic",
                    _ => "",
               };
               //first 3 char generic animals
               //MOV -- move, ATK -- attack, SPC -- special, IDL -- idle/mandatory

               if (key == "")
               {
                    Debug.LogError("Key not valid, Error");
                    continue;
               }

               // Updating clipInformation keeps the durations returned by the *Animation methods
               // matched to the clip that will actually play.
               clipInformation[key] = clip; //for access elsewhere
               anims[key] = clip;
          }

          overrideController.ApplyOverrides(anims);
          // Assigning the override controller swaps clips for this animator only.
          welbevexAnimator.runtimeAnimatorController = overrideController;

     }

     public void WalkingAnimation(bool status)
     {
          Walking = status;
     }

     /// <summary>
     /// Returns the attack clip length so the caller can wait for it, and bumps the networked
     /// counter that Render turns into the Attack trigger.
     /// </summary>
     public float AttackAnimation()
     {
          float time = clipInformation["Attack Generic"].length;
          AttackCount += 1;
          return time;
     }

     public float SpecialAnimation()
     {
          float time = clipInformation["Special Generic"].length;
          SpecialCount += 1;
          return time;
     }


     public void HurtAnimation()
     {
          HurtCount += 1;
     }


     /// <summary>
     /// Plays the last hit of a sequence. If Damage has marked death, it sets Death and queues the
     /// death coroutine instead of a hurt reaction; otherwise it plays Hurt.
     /// </summary>
     public void FinalHurtAnimation()
     {
          RPC_UpdateCharacterInterface();
          switch (deathStatus)
          {
               case DeathStatus.Dead:
                    Death = true;
                    MainGameplayController.Instance.EnqueueConcurrentAnimation(DeathAnimation(clipInformation["Death Generic"].length));
                    return;
               case DeathStatus.None:
                    break;
          }
          
          HurtAnimation();
     }

     public float EntryAnimation()
     {
          float time = clipInformation["Entry Generic"].length;
          EntryCount += 1;
          return time;
     }

     public void EncoreAnimation()
     {
          EncoreCount += 1;
     }

     public void SetRootMotion(bool status)
     {
          welbevexAnimator.applyRootMotion = status;
     }

     private enum DeathStatus
     {
          None,
          Dead
     }

     public void DeathFinish_AnimationTrigger()
     {
          return;
     }


     /// <summary>
     /// Queued through the gameplay controller; it waits the death clip length, then runs
     /// CharacterDestroy.
     /// </summary>
     IEnumerator DeathAnimation(float deathTime)
     {
          yield return new WaitForSeconds(deathTime);
          //put this within the animation time
          CharacterDestroy();

     }

     IEnumerator DeathAnimationFake(float deathTime)
     {
          yield return new WaitForSeconds(deathTime);
          //put this within the animation time
          //this is a fake to keep ienumerator running for a bit even if itll error out

     }

     /////////////////
     //ATTACK STUFF
     ////////////////

     public void AttackHit_AnimationTrigger()
     {
          // Animation events fire on every peer, but only the authority forwards them to the
          // attack component.
          if (HasStateAuthority == false) return;

          // Indexing Actions directly requires the ATTACK slot to exist; a non-attack entry simply
          // returns.
          if ((Actions[ActionKeys.ATTACK][0] is not IAttackAction attackReference)) { return; }

          attackReference.AttackHit_AnimationTrigger();
     }
     public void AttackHitFinal_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          if ((Actions[ActionKeys.ATTACK][0] is not IAttackAction attackReference)) { return; }

          attackReference.AttackHitFinal_AnimationTrigger();

     }
     public void AttackFinish_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          if ((Actions[ActionKeys.ATTACK][0] is not IAttackAction attackReference)) { return; }

          attackReference.AttackFinish_AnimationTrigger();
     }

     /////////////////
     //SPECIAL STUFF
     ////////////////

     public void SpecialHit_AnimationTrigger()
     {
          // Same authority gate as the attack triggers; only the authority forwards special
          // events.
          if (HasStateAuthority == false) return;

          // Indexing Actions directly requires the SPECIAL slot to exist.
          if ((Actions[ActionKeys.SPECIAL][0] is not ISpecialAction specialReference)) { return; }

          specialReference.SpecialHit_AnimationTrigger();

     }

     public void SpecialHitFinal_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          if ((Actions[ActionKeys.SPECIAL][0] is not ISpecialAction specialReference)) { return; }

          specialReference.SpecialHitFinal_AnimationTrigger();
     }

     public void SpecialFinish_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          if ((Actions[ActionKeys.SPECIAL][0] is not ISpecialAction specialReference)) { return; }

          specialReference.SpecialFinish_AnimationTrigger();
     }


     //entry encore stuff
     IEntry entryAction;
     IEncore encoreAction;

     //this is symetrical but its fine
     public void EntryHit_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          // Entry and encore handlers exist only where Spawned created them on the authority, so
          // the null checks cover a missing encore.
          if (entryAction == null) return;
          entryAction.EntryHit_AnimationTrigger();
     }

     public void EntryHitFinal_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          if (entryAction == null) return;
          entryAction.EntryHitFinal_AnimationTrigger();
     }

     public void EntryFinish_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          if (entryAction == null) return;
          entryAction.EntryFinish_AnimationTrigger();
     }

     public void EncoreHit_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          if (encoreAction == null) return;
          encoreAction.EncoreHit_AnimationTrigger();
     }

     public void EncoreHitFinal_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          if (encoreAction == null) return;
          encoreAction.EncoreHitFinal_AnimationTrigger();
     }

     public void EncoreFinish_AnimationTrigger()
     {
          if (HasStateAuthority == false) return;

          if (encoreAction == null) return;
          encoreAction.EncoreFinish_AnimationTrigger();
     }


     //functional
     public void RotateCharacter(Quaternion direction)
     {
          // Rotation and position change through the network transform's teleport calls rather
          // than on the Transform directly.
          welbevexNetworkTransform.TeleportToRotation(direction);
     }

     public void MoveCharacter(Vector3 position)
     {
          welbevexNetworkTransform.TeleportToPosition(position);
     }

     //i dont know what this thing does to be honest
     public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
     {
          public AnimationClipOverrides(int capacity) : base(capacity) { }

          /// <summary>
          /// Looks up a pair by the original clip's name, with exact, case-sensitive matching. The
          /// getter returns null when no name matches. The setter ignores unknown names, so
          /// overrides for clips the base controller lacks have no effect.
          /// </summary>
          public AnimationClip this[string name]
          {
               get { return this.Find(x => x.Key.name.Equals(name)).Value; }
               set
               {
                    int index = this.FindIndex(x => x.Key.name.Equals(name));
                    if (index != -1)
                         this[index] = new KeyValuePair<AnimationClip, AnimationClip>(this[index].Key, value);
               }
          }
     }
}
