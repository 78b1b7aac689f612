/*
 * Runs one two-player match as a chain of callbacks. CreateGame builds the engine game and a
 * player manager for each side, and StartGame enters setup. From there, each step sends player
 * input as an event to RulesEngine.ProcessEvent, which updates the shared game by ref, and then
 * plays the matching GameUIManager animation. The next step starts only from that animation's
 * completion callback, so steps never overlap. In tutorial mode, mentor steps raised through the
 * public events are woven into the same path, gated by once-per-game flags.
 */
using System;
using System.Collections.Generic;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.game.core;
using quarefen.jalrolix.game.graphic;
using quarefen.jalrolix.game.rules;
using quarefen.jalrolix.game.ui;
using quarefen.jalrolix.ui;
using quarefen.statemachine;
using quarefen.tools;
using quarefen.VSS;
using quarefen.VSS.services;
using quarefen.VSS.defaults;
using UnityEngine;

namespace quarefen.jalrolix.game
{
    /// <summary>
    /// States are switched with SetState. The private methods named after a state with _EnterState
    /// hold the work for SetupGame, Attack and GameOver. Bonus is set during the bonus chain, and
    /// Error is set whenever the engine rejects an event.
    /// </summary>
    public class GameManager : StateMachine<GameManagerState>
    {
        /// <summary>
        /// Replaced by rulesEngine.CreateGame in CreateGame, then passed by ref to every
        /// ProcessEvent call so the engine can update it. The player managers receive the instance
        /// that exists at CreateGame.
        /// </summary>
        [SerializeField]
        private GameData game;
        [SerializeField]
        private RulesEngine rulesEngine;

        private GameGraphicManager gameGraphic;
        private GameUIManager gameUI;
        private Action<bool?> OnGameOver;

        private AbstractPlayerManager firstPlayer;
        private AbstractPlayerManager secondPlayer;
        /// <summary>
        /// Always one of the two managers above. It is set from gameSetupData.firstPlayerId at
        /// setup and from game.currentPlayerId after each round's bonuses resolve.
        /// </summary>
        private AbstractPlayerManager currentPlayer;

        /// <summary>
        /// Maps an engine player id to its manager by checking firstPlayer and then secondPlayer.
        /// An id matching neither throws, and both managers must already exist from CreateGame.
        /// </summary>
        public AbstractPlayerManager this[int playerId]
        {
            get
            {
                if (firstPlayer.PlayerId == playerId)
                    return firstPlayer;
                if (secondPlayer.PlayerId == playerId)
                    return secondPlayer;

                throw new Exception("GAME :: CANNOT FIND PLAYER " + playerId);
            }
        }

        /// <summary>
        /// The side that is not currentPlayer. Any value other than firstPlayer, including null
        /// before setup, yields firstPlayer.
        /// </summary>
        private AbstractPlayerManager OtherPlayer
        {
            get
            {
                if (currentPlayer == firstPlayer)
                    return secondPlayer;
                return firstPlayer;
            }
        }

        /// <summary>
        /// Must run before CreateGame, because the UI manager stored here is passed to both player
        /// managers and to gameUI.Init there.
        /// </summary>
        public void Init(GameUIManager gameUIManager, GameGraphicManager gameGraphic)
        {
            gameUI = gameUIManager;
            this.gameGraphic = gameGraphic;
        }

        /// <summary>
        /// These tutorial hooks are raised without a null check, so in tutorial mode each needs a
        /// subscriber before play starts. OnShowTutoKey takes a key, the continuation to run when
        /// the step is done, and a flag.
        /// </summary>
        public event Action OnCanCloseMentor;
        public event Action<string, Action, bool> OnShowTutoKey;
        public event Action<TutoStep, Action> ShowDeltaStep;

        /// <summary>
        /// Set by ShowEnterGameTuto and run at the end of the intro chain, after the TOSS key.
        /// </summary>
        private Action endFirstTutoCallback;

        /// <summary>
        /// Each flag is set once its explanation has run, so each explanation shows at most once
        /// per game.
        /// </summary>
        private bool isInTutoMode;
        private bool hasDoneFirstAttack;
        private bool hasIAAttacked;
        private bool hasSeenDrawResolution;
        private bool hasExplainedBonusResolution;
        private bool hasSeenColorChange;
        private bool hasSeenPlusBonus;
        private bool tutoCompleted;

        /// <summary>
        /// The parameter names shadow the fields, so this. marks the fields, and gameUI.Init at the
        /// end receives the two PlayerSettings rather than the managers. A non-local side gets an
        /// AI manager, a local side gets LocalPlayerManager, and only a non-local second side in
        /// tutorial mode gets the tutorial AI.
        /// </summary>
        public void CreateGame(PlayerSettings firstPlayer, PlayerSettings secondPlayer, Action<bool?> OnGameOver, bool isTuto = false)
        {
            this.isInTutoMode = isTuto;
            this.OnGameOver = OnGameOver;
            game = rulesEngine.CreateGame(firstPlayer, secondPlayer);

            if (!firstPlayer.isLocalPlayer)
                this.firstPlayer = gameObject.AddComponent<AIPlayerManager>();
            else
                this.firstPlayer = gameObject.AddComponent<LocalPlayerManager>();
            this.firstPlayer.Init(firstPlayer.id, gameUI, game, rulesEngine);

            if (!secondPlayer.isLocalPlayer)
                if (isInTutoMode)
                {
                    this.secondPlayer = gameObject.AddComponent<AITutoPlayerManager>();
                }
                else
                    this.secondPlayer = gameObject.AddComponent<AIPlayerManager>();
            else
                this.secondPlayer = gameObject.AddComponent<LocalPlayerManager>();
            this.secondPlayer.Init(secondPlayer.id, gameUI, game, rulesEngine);

            // Mapped here so the back button prompts before leaving from the start of the match.
            MapBackButton();

            // All tutorial flags restart for every game created.
            hasDoneFirstAttack = false;
            hasIAAttacked = false;
            hasSeenDrawResolution = false;
            hasExplainedBonusResolution = false;
            hasSeenColorChange = false;
            hasSeenPlusBonus = false;
            tutoCompleted = false;

            gameUI.Init(firstPlayer, secondPlayer);
        }

        /// <summary>
        /// Public entry after CreateGame; every later step follows from callbacks.
        /// </summary>
        public void StartGame()
        {
            SetState(GameManagerState.SetupGame);
        }

        private void SetupGame_EnterState()
        {
            // In tutorial mode the engine is asked to let player 1 start. Attack_EnterState's
            // first-attack step checks for that side.
            SetupGameEvent setupEvent = new SetupGameEvent()
            {
                forcePlayer1First = isInTutoMode,
            };
            RulesEngine.GameSetupData gameSetupData;
            // ProcessEvent returns false when it rejects an event. Every call in this class
            // handles false the same way: it switches to Error and ends the chain.
            if (rulesEngine.ProcessEvent(setupEvent, ref game, out gameSetupData))
            {
                SetupGameRoutine(gameSetupData);
            }
            else
            {
                SetState(GameManagerState.Error);
            }
        }

        private void SetupGameRoutine(RulesEngine.GameSetupData gameSetupData)
        {
            // The engine chooses who starts; the toss only animates its tossResult.
            currentPlayer = this[gameSetupData.firstPlayerId];
            if (isInTutoMode)
            {
                // In tutorial mode the intro chain runs first and holds the toss as its final
                // continuation.
                ShowEnterGameTuto(() =>
                {
                    Toss(gameSetupData.tossResult);
                });
            }
            else
            {
                Toss(gameSetupData.tossResult);
            }
        }

        /// <summary>
        /// tossResult only selects the animation; the flow that follows is the same either way.
        /// </summary>
        private void Toss(bool tossResult)
        {
            gameUI.PlayTossAnimation(tossResult, () =>
            {
                SetupSetPlayer();
            });
        }

        /// <summary>
        /// Order matters here: the starting side is shown, then the deltas from
        /// game.GetTopDeltaIds() flip, and only then is the opening color resolved.
        /// </summary>
        private void SetupSetPlayer()
        {
            gameUI.ChangePlayer(currentPlayer.PlayerId, () =>
            {
                gameUI.FlipDeltas(game.GetTopDeltaIds(), () =>
                {
                    SetupGameColor();
                });
            });
        }

        /// <summary>
        /// After ColorResolution, the engine's currentState picks the branch. Attack sets the game
        /// color and enters the Attack state, WaitColorSelectionInput asks for a color, and any
        /// other state has no next step. In tutorial mode the color keys run first, on every pass.
        /// </summary>
        private void SetupGameColor()
        {
            if (isInTutoMode)
            {
                OnRevealCompleted(() =>
                {
                    gameUI.ColorResolution(game, () =>
                    {
                        if (game.currentState == GameState.Attack)
                        {
                            gameUI.ChangeGameColor(game.currentColor, () =>
                            {
                                SetState(GameManagerState.Attack);
                            });
                        }
                        else if (game.currentState == GameState.WaitColorSelectionInput)
                        {
                            SetupChooseColor();
                        }
                    });
                });
            }
            else
            {
                gameUI.ColorResolution(game, () =>
                {
                    if (game.currentState == GameState.Attack)
                    {
                        gameUI.ChangeGameColor(game.currentColor, () =>
                        {
                            SetState(GameManagerState.Attack);
                        });
                    }
                    else if (game.currentState == GameState.WaitColorSelectionInput)
                    {
                        SetupChooseColor();
                    }
                });
            }
        }

        /// <summary>
        /// Loops with SetupGameColor. After DelayInvoke with 1.5, the side that is not to play
        /// picks a color and the engine checks it. SetupGameColor then re-reads the engine state,
        /// so this repeats until the engine reaches Attack.
        /// </summary>
        public void SetupChooseColor()
        {
            this.DelayInvoke(() =>
            {
                OtherPlayer.ChooseColor((color) =>
                {
                    SelectColorEvent selectColorEvent = new SelectColorEvent()
                    {
                        newColor = color,
                        playerId = OtherPlayer.PlayerId
                    };

                    if (rulesEngine.ProcessEvent(selectColorEvent, ref game))
                    {
                        SetupGameColor();
                    }
                    else
                    {
                        SetState(GameManagerState.Error);
                    }
                });
            }, 1.5f);
        }

        /// <summary>
        /// Maps the back button to a yes/no dialog. Yes calls ApplicationManager.OpenGame. Both No
        /// and the popup's second callback call MapBackButton again, so the next press shows the
        /// dialog once more.
        /// </summary>
        private void MapBackButton()
        {
            Services.Instance.GetService<BackButtonService>().MapBackButton(() =>
            {
                PopupView popup = UtilsManager.Instance.CreatePopup();
                PopupViewData data = new PopupViewData
                {
                    message = "Etes-vous sûr de vouloir revenir à la carte ?",
                    noText = "Non",
                    yesText = "Oui",
                    popupType = PopupType.dialog
                };
                popup.Prepare(data);
                popup.Show(back =>
                {
                    if (back)
                        ApplicationManager.Instance.OpenGame();
                    else
                        MapBackButton();
                }, () =>
                {
                    MapBackButton();
                });
            });
        }

        /// <summary>
        /// The branches are tested in order, and each tutorial branch re-enters this method after
        /// its step until the plain branch runs. For example, with player 1 to move and
        /// hasDoneFirstAttack false, the first-attack keys show, the flag is set, and the next pass
        /// takes the real attack. The completion check comes first, so it fires at the first attack
        /// after both bonus explanations have been seen.
        /// </summary>
        private void Attack_EnterState()
        {
            if (isInTutoMode && !tutoCompleted && hasSeenColorChange && hasSeenPlusBonus)
            {
                OnTutoComplete(() =>
                {
                    Attack_EnterState();
                });
            }
            else if (isInTutoMode && !hasDoneFirstAttack && currentPlayer == firstPlayer)
            {
                OnFirstAttack(() =>
                {
                    hasDoneFirstAttack = true;
                    Attack_EnterState();
                });
            }
            else if (isInTutoMode && !hasIAAttacked && currentPlayer == secondPlayer)
            {
                OnIAAttack(() =>
                {
                    hasIAAttacked = true;
                    Attack_EnterState();
                });
            }
            else
            {
                // The current side supplies an AttackEvent, and the engine checks it and returns
                // the AttackData that drives every animation below.
                currentPlayer.Attack(attackEvent =>
                {
                    RulesEngine.AttackData attackData;
                    if (rulesEngine.ProcessEvent(attackEvent, ref game, out attackData))
                    {
                        ResolveAttack(attackData);
                    }
                    else
                    {
                        SetState(GameManagerState.Error);
                    }
                });
            }
        }

        /// <summary>
        /// Plays the attack, flushes the bonus displays, then removes the losing deltas according
        /// to fightResult. Attack kills the defender's delta on OtherPlayer's side and Defense
        /// kills the attacker's on currentPlayer's side, each DieDelta getting that stack's next
        /// delta id. Any other fightResult has no next step.
        /// </summary>
        private void ResolveAttack(RulesEngine.AttackData attackData)
        {
            gameUI.ResolveAttack(attackData, currentPlayer.PlayerId, () =>
            {
                gameUI.FlushBonuses(() =>
                {
                    if (attackData.fightResult == RulesEngine.FightResult.Attack)
                    {
                        gameUI.DieDelta(OtherPlayer.PlayerId, attackData.deltaDefenderId, attackData.nextDeltaDefenderId, () =>
                        {
                            ResolveBonuses(attackData.resolvedBonuses);
                        });
                    }
                    else if (attackData.fightResult == RulesEngine.FightResult.Defense)
                    {
                        gameUI.DieDelta(currentPlayer.PlayerId, attackData.deltaAttackerId, attackData.nextDeltaAttackerId, () =>
                        {
                            ResolveBonuses(attackData.resolvedBonuses);
                        });
                    }
                    else if (attackData.fightResult == RulesEngine.FightResult.Draw)
                    {
                        // A tutorial draw explains draw resolution first, at most once per game.
                        // When both stacks' next deltas carry a bonus, the double-bonus key shows
                        // before the bonuses resolve.
                        if (isInTutoMode)
                        {
                            OnDrawResolution(() =>
                            {
                                if (gameUI.DeltaHasBonus(attackData.nextDeltaDefenderId, OtherPlayer.PlayerId) &&
                                    gameUI.DeltaHasBonus(attackData.nextDeltaAttackerId, currentPlayer.PlayerId))
                                {
                                    // On a draw both cards die together. Only the attacker's death
                                    // callback goes on, so the chain does not wait for the
                                    // defender's animation.
                                    gameUI.DieDelta(OtherPlayer.PlayerId, attackData.deltaDefenderId, attackData.nextDeltaDefenderId, () =>
                                    {
                                    });
                                    gameUI.DieDelta(currentPlayer.PlayerId, attackData.deltaAttackerId, attackData.nextDeltaAttackerId, () =>
                                    {
                                        OnDoubleBonus(() =>
                                        {
                                            ResolveBonuses(attackData.resolvedBonuses);
                                        });
                                    });
                                }
                                else
                                {
                                    gameUI.DieDelta(OtherPlayer.PlayerId, attackData.deltaDefenderId, attackData.nextDeltaDefenderId, () =>
                                    {
                                    });
                                    gameUI.DieDelta(currentPlayer.PlayerId, attackData.deltaAttackerId, attackData.nextDeltaAttackerId, () =>
                                    {
                                        ResolveBonuses(attackData.resolvedBonuses);
                                    });
                                }
                            });
                        }
                        else
                        {
                            // As in the tutorial path, only the attacker's death callback leads on
                            // to ResolveBonuses.
                            gameUI.DieDelta(OtherPlayer.PlayerId, attackData.deltaDefenderId, attackData.nextDeltaDefenderId, () =>
                            {
                            });
                            gameUI.DieDelta(currentPlayer.PlayerId, attackData.deltaAttackerId, attackData.nextDeltaAttackerId, () =>
                            {
                                ResolveBonuses(attackData.resolvedBonuses);
                            });
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Consumes the list one entry at a time. The head is removed, animated and handled, and
        /// each case's last callback calls this method again, so bonuses resolve strictly in list
        /// order. The list passed in is changed in place. For example, two entries give two rounds
        /// and then an empty call.
        /// </summary>
        private void ResolveBonuses(List<RulesEngine.BonusResolutionData> bonusResolutionData)
        {
            // Set on every pass, the empty one included, before the engine's state decides what
            // comes next.
            SetState(GameManagerState.Bonus);
            // With the list empty, game.currentState decides the next step: GameOver ends the
            // match, Attack starts the next turn, and anything else is treated as an error.
            if (bonusResolutionData.Count == 0)
            {
                if (game.currentState == GameState.GameOver)
                {
                    SetState(GameManagerState.GameOver);
                }
                else if (game.currentState == GameState.Attack)
                {
                    gameUI.FlipRemainingDeltas(() =>
                    {
                        // The next side comes from the engine's currentPlayerId and is not worked
                        // out here.
                        currentPlayer = this[game.currentPlayerId];
                        gameUI.ChangePlayer(currentPlayer.PlayerId, () =>
                        {
                            SetState(GameManagerState.Attack);
                        });
                    });
                }
                else
                {
                    SetState(GameManagerState.Error);
                }
            }
            else
            {
                var bonus = bonusResolutionData[0];
                bonusResolutionData.RemoveAt(0);
                gameUI.AnimateBonus(bonus, () =>
                {
                    switch (bonus.resolvedBonus.bonus)
                    {
                        case Bonus.AnyColor:
                            // The bonus holder picks a color. Only after the engine accepts it
                            // does the holder's delta flip and the game color change.
                            this[bonus.bonusHolderPlayerId].ChooseColor((color) =>
                            {
                                BonusSelectColorEvent selectColorEvent = new BonusSelectColorEvent()
                                {
                                    playerId = bonus.bonusHolderPlayerId,
                                    newColor = color
                                };

                                if (rulesEngine.ProcessEvent(selectColorEvent, ref game))
                                {
                                    gameUI.FlipDelta(bonus.bonusHolderPlayerId, bonus.bonusHolderDeltaId, () =>
                                    {
                                        gameUI.ChangeGameColor(color, () =>
                                        {
                                            ResolveBonuses(bonusResolutionData);
                                        });
                                    });
                                }
                                else
                                {
                                    SetState(GameManagerState.Error);
                                }
                            });
                            break;
                        case Bonus.AtqAny:
                            // Flips the holder's delta under the target owner's player id, then
                            // shows the attack-any effect.
                            gameUI.FlipDelta(bonus.targetDelta.owner.playerId, bonus.bonusHolderDeltaId, () =>
                            {
                                gameUI.ShowAttackAny(bonus, () =>
                                {
                                    ResolveBonuses(bonusResolutionData);
                                });
                            });
                            break;
                        case Bonus.AtqPlus:
                            // In tutorial mode the bonus explanation runs before the flip and the
                            // plus animation.
                            if (isInTutoMode)
                            {
                                OnBonusResolution(() =>
                                {
                                    gameUI.FlipDelta(bonus.targetDelta.owner.playerId, bonus.bonusHolderDeltaId, () =>
                                    {
                                        gameUI.ShowAttackPlus(bonus, () =>
                                        {
                                            ResolveBonuses(bonusResolutionData);
                                        });
                                    });
                                }
                                , bonus);
                            }
                            else
                            {
                                gameUI.FlipDelta(bonus.targetDelta.owner.playerId, bonus.bonusHolderDeltaId, () =>
                                {
                                    gameUI.ShowAttackPlus(bonus, () =>
                                    {
                                        ResolveBonuses(bonusResolutionData);
                                    });
                                });
                            }
                            break;
                        case Bonus.AtqPlusColor:
                            gameUI.FlipDelta(bonus.targetDelta.owner.playerId, bonus.bonusHolderDeltaId, () =>
                            {
                                // The plus is shown only when the game color equals the target
                                // delta's front color; otherwise the chain goes straight on. For
                                // example, with game color Red and front Blue, nothing is shown.
                                if (game.currentColor == bonus.targetDelta.delta.Front.Color)
                                {
                                    gameUI.ShowAttackPlus(bonus, () =>
                                    {
                                        ResolveBonuses(bonusResolutionData);
                                    });
                                }
                                else
                                {
                                    ResolveBonuses(bonusResolutionData);
                                }
                            });
                            break;
                        case Bonus.AtqedByAny:
                            // For AtqedByAny and Bomb the effect plays before the holder's delta
                            // flips, the reverse of the attack bonuses.
                            gameUI.ShowAttackedByAny(bonus, () =>
                            {
                                gameUI.FlipDelta(bonus.bonusHolderPlayerId, bonus.bonusHolderDeltaId, () =>
                                {
                                    ResolveBonuses(bonusResolutionData);
                                });
                            });
                            break;
                        case Bonus.Bomb:
                            gameUI.ShowBomb(bonus, () =>
                            {
                                gameUI.FlipDelta(bonus.bonusHolderPlayerId, bonus.bonusHolderDeltaId, () =>
                                {
                                    ResolveBonuses(bonusResolutionData);
                                });
                            });
                            break;
                        case Bonus.ChangeColor:
                            if (isInTutoMode)
                            {
                                OnBonusResolution(() =>
                                {
                                    gameUI.FlipDelta(bonus.targetDelta.owner.playerId, bonus.bonusHolderDeltaId, () =>
                                    {
                                        gameUI.ChangeGameColor(bonus.resolvedBonus.bonusColor, () =>
                                        {
                                            ResolveBonuses(bonusResolutionData);
                                        });
                                    });
                                },
                                bonus);
                            }
                            else
                            {
                                gameUI.FlipDelta(bonus.targetDelta.owner.playerId, bonus.bonusHolderDeltaId, () =>
                                {
                                    gameUI.ChangeGameColor(bonus.resolvedBonus.bonusColor, () =>
                                    {
                                        ResolveBonuses(bonusResolutionData);
                                    });
                                });
                            }
                            break;
                        case Bonus.Revive:
                            gameUI.FlipDelta(bonus.targetDelta.owner.playerId, bonus.bonusHolderDeltaId, () =>
                            {
                                // The target's owner picks a delta id from their graveyard. The
                                // engine places it on the target stack, and the UI revives it in
                                // the current game color.
                                this[bonus.targetDelta.owner.playerId].ChooseFromGrave((id) =>
                                {
                                    BonusReviveDeltaEvent revivalEvent = new BonusReviveDeltaEvent()
                                    {
                                        playerId = bonus.targetDelta.owner.playerId,
                                        deltaId = id,
                                        targetStack = bonus.targetDelta.deltaStack
                                    };
                                    if (rulesEngine.ProcessEvent(revivalEvent, ref game))
                                    {
                                        gameUI.ReviveDelta(bonus.targetDelta.owner.playerId, id, bonus.targetDelta.deltaStack, game.currentColor, () =>
                                        {
                                            ResolveBonuses(bonusResolutionData);
                                        });
                                    }
                                    else
                                    {
                                        SetState(GameManagerState.Error);
                                    }
                                });
                            });
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// firstPlayerLost holds whether firstPlayer has two empty stacks, so the value passed on
        /// is negated and means "the first player won". If both sides have two empty stacks it is
        /// null, a draw.
        /// </summary>
        private void GameOver_EnterState()
        {
            bool? firstPlayerLost = game.firstPlayer.HasTwoStacksEmpty;
            if (game.firstPlayer.HasTwoStacksEmpty && game.secondPlayer.HasTwoStacksEmpty)
            {
                firstPlayerLost = null;
            }

            if (OnGameOver != null)
            {
                // For example, if only the first player has two empty stacks, firstPlayerLost is
                // true and false is passed; if only the second has them, true is passed. Nothing
                // is called if CreateGame got no callback.
                OnGameOver(firstPlayerLost == null ? null : !firstPlayerLost);
            }
        }

        /// <summary>
        /// Starts the intro chain. Each step shows a key whose continuation runs the next step,
        /// while UI animations raise OnCanCloseMentor when they finish. The order is WELCOME_GAME,
        /// BATTLE_EXPLAINATION, WIN_CONDITION, DELTA_FRONT, DELTA_COLOR, DELTA_ATTACK, DELTA_BACK,
        /// TOSS, and then endFirstTutoCallback runs the toss.
        /// </summary>
        private void ShowEnterGameTuto(Action callback)
        {
            endFirstTutoCallback = callback;
            OnShowTutoKey(GameTutoKeys.WELCOME_GAME, () =>
            {
                gameUI.ShowTutoBattles(() =>
                {
                    OnCanCloseMentor();
                });
                OnShowTutoKey(GameTutoKeys.BATTLE_EXPLAINATION, () =>
                {
                    OnUserClickedBattleStartExplaination();
                }, false);
            }, false);
            // Raised at once and again when the battles animation ends.
            OnCanCloseMentor();
        }

        private void OnUserClickedBattleStartExplaination()
        {
            gameUI.Hide2StacksOpponent(() =>
            {
                OnCanCloseMentor();
            });
            OnShowTutoKey(GameTutoKeys.WIN_CONDITION, () =>
            {
                OnUserClickedWinConditionExplaination();
            }, false);
        }

        private void OnUserClickedWinConditionExplaination()
        {
            gameUI.ShowOpponentStacks();
            ShowDeltaStep(TutoStep.ShowDelta, () =>
            {
                OnCanCloseMentor();
            });
            OnShowTutoKey(GameTutoKeys.DELTA_FRONT, () =>
            {
                OnDeltaDisplayed();
            }, false);
        }

        private void OnDeltaDisplayed()
        {
            ShowDeltaStep(TutoStep.ShowColorArrows, () =>
            {
                OnCanCloseMentor();
            });
            OnShowTutoKey(GameTutoKeys.DELTA_COLOR, () =>
            {
                OnDeltaColorDisplayed();
            }, false);
        }

        private void OnDeltaColorDisplayed()
        {
            ShowDeltaStep(TutoStep.ShowAttackArrows, () =>
            {
                OnCanCloseMentor();
            });
            OnShowTutoKey(GameTutoKeys.DELTA_ATTACK, () =>
            {
                OnDeltaAttackDisplayed();
            }, false);
        }

        private void OnDeltaAttackDisplayed()
        {
            ShowDeltaStep(TutoStep.ShowDeltaBack, () =>
            {
                OnCanCloseMentor();
            });
            OnShowTutoKey(GameTutoKeys.DELTA_BACK, () =>
            {
                OnDeltaBackDisplayed();
            }, false);
        }

        private void OnDeltaBackDisplayed()
        {
            ShowDeltaStep(TutoStep.HideDelta, () =>
            {
                OnCanCloseMentor();
            });
            // TOSS is the only key in the intro chain passed true as its last argument; its
            // continuation hands control back to the game.
            OnShowTutoKey(GameTutoKeys.TOSS, () =>
            {
                if (endFirstTutoCallback != null)
                {
                    endFirstTutoCallback();
                }
            }, true);
        }

        /// <summary>
        /// Shows COLOR_DEFINITION and then COLOR_RESOLUTION before the callback lets the color
        /// resolution run.
        /// </summary>
        private void OnRevealCompleted(Action callback)
        {
            OnShowTutoKey(GameTutoKeys.COLOR_DEFINITION, () =>
            {
                OnShowTutoKey(GameTutoKeys.COLOR_RESOLUTION, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }, true);
                OnCanCloseMentor();
            }, false);
            OnCanCloseMentor();
        }

        /// <summary>
        /// Runs before player 1's first real attack: the battle hints animate, then FIRST_ATTACK
        /// and ATTACK_MANIP show, and the caller sets hasDoneFirstAttack.
        /// </summary>
        private void OnFirstAttack(Action callback)
        {
            gameUI.ShowBattlesHints(() =>
            {
                OnCanCloseMentor();
            });
            OnShowTutoKey(GameTutoKeys.FIRST_ATTACK, () =>
            {
                OnShowTutoKey(GameTutoKeys.ATTACK_MANIP, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }, true);
                OnCanCloseMentor();
            }, false);
        }

        /// <summary>
        /// Runs once, before the AI's first attack; the caller sets hasIAAttacked.
        /// </summary>
        private void OnIAAttack(Action callback)
        {
            OnShowTutoKey(GameTutoKeys.IA_ATTACK, () =>
            {
                if (callback != null)
                {
                    callback();
                }
            }, true);
            OnCanCloseMentor();
        }

        /// <summary>
        /// Shows DRAW_RESOLUTION only on the first draw of the game; later draws run the callback
        /// at once.
        /// </summary>
        private void OnDrawResolution(Action callback)
        {
            if (!hasSeenDrawResolution)
            {
                OnShowTutoKey(GameTutoKeys.DRAW_RESOLUTION, () =>
                {
                    hasSeenDrawResolution = true;
                    if (callback != null)
                    {
                        callback();
                    }
                }, true);
                OnCanCloseMentor();
            }
            else if (callback != null)
            {
                callback();
            }
        }

        private void OnDoubleBonus(Action callback)
        {
            OnShowTutoKey(GameTutoKeys.DOUBLE_BONUS, () =>
            {
                if (callback != null)
                {
                    callback();
                }
            }, true);
            OnCanCloseMentor();
        }

        /// <summary>
        /// The general BONUS_RESOLUTION key shows once per game, before the first AtqPlus or
        /// ChangeColor explanation. Both paths continue into OnBonusExplaination.
        /// </summary>
        private void OnBonusResolution(Action callback, RulesEngine.BonusResolutionData bonus)
        {
            if (!hasExplainedBonusResolution)
            {
                OnShowTutoKey(GameTutoKeys.BONUS_RESOLUTION, () =>
                {
                    hasExplainedBonusResolution = true;
                    OnBonusExplaination(callback, bonus);
                }, false);
                OnCanCloseMentor();
            }
            else
            {
                OnBonusExplaination(callback, bonus);
            }
        }

        /// <summary>
        /// Chooses a key only for the first ChangeColor and the first AtqPlus; with no key, the
        /// callback runs directly. The seen flag is set even when no color or value matches, so
        /// that bonus type is never explained afterwards. For example, a first change to Blue shows
        /// BLUE_BONUS, and a later Red change shows nothing.
        /// </summary>
        private void OnBonusExplaination(Action callback, RulesEngine.BonusResolutionData bonus)
        {
            string tutoKey = null;
            switch (bonus.resolvedBonus.bonus)
            {
                case Bonus.ChangeColor:
                    if (!hasSeenColorChange)
                    {
                        if (bonus.resolvedBonus.bonusColor == DeltaColor.Blue)
                        {
                            tutoKey = GameTutoKeys.BLUE_BONUS;
                        }
                        else if (bonus.resolvedBonus.bonusColor == DeltaColor.Yellow)
                        {
                            tutoKey = GameTutoKeys.YELLOW_BONUS;
                        }
                        else if (bonus.resolvedBonus.bonusColor == DeltaColor.Red)
                        {
                            tutoKey = GameTutoKeys.RED_BONUS;
                        }
                        hasSeenColorChange = true;
                    }
                    break;
                case Bonus.AtqPlus:
                    if (!hasSeenPlusBonus)
                    {
                        if (bonus.resolvedBonus.bonusValue == BonusValue.plus1)
                        {
                            tutoKey = GameTutoKeys.PLUS1;
                        }
                        else if (bonus.resolvedBonus.bonusValue == BonusValue.plus2)
                        {
                            tutoKey = GameTutoKeys.PLUS2;
                        }
                        else if (bonus.resolvedBonus.bonusValue == BonusValue.plus4)
                        {
                            tutoKey = GameTutoKeys.PLUS4;
                        }
                        hasSeenPlusBonus = true;
                    }
                    break;
            }

            if (tutoKey != null)
            {
                OnShowTutoKey(tutoKey, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }, true);
                OnCanCloseMentor();
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Persists completion by writing 1 under COMPLETED_GAME_TUTO in PlayerPrefs and saving at
        /// once. tutoCompleted keeps Attack_EnterState from showing this step again.
        /// </summary>
        private void OnTutoComplete(Action callback)
        {
            OnShowTutoKey(GameTutoKeys.TUTO_COMPLETE, () =>
            {
                tutoCompleted = true;
                PlayerPrefs.SetInt(GameTutoKeys.COMPLETED_GAME_TUTO, 1);
                PlayerPrefs.Save();
                if (callback != null)
                {
                    callback();
                }
            }, true);
            OnCanCloseMentor();
        }
    }
}
