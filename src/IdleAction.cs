/*
 * Runs the idle state: it resets the emote, enables mobility and restores the rope joint length
 * unless the companion is pulling the rope. It also handles emotes raised by input. Emote 4 shows
 * a timer, and emote 3 starts a rock-paper-scissors round: after one frame a random hand is shown,
 * and one second later it is stored. LogicUpdate compares the stored hands of this penguin and its
 * companion, counts consecutive wins, spawns confetti on each win and reports an achievement at
 * three wins. Exit clears the round.
 */
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

[CreateAssetMenu(fileName = "PenguinActions", menuName = "Actions/Idle", order = 1)]
public class IdleAction : PenguinAction
{
    [SerializeField] private GameObject _confettiParticles;
    [SerializeField] private EVVONEX.Effects.Audio.AudioObject _jankenpon;

    /// <summary>
    /// Set once a win has been counted for the current hands, so LogicUpdate does not count the
    /// same round again on later frames.
    /// </summary>
    private bool _rpsWin = false;
    /// <summary>
    /// Consecutive wins; a tie or loss resets it, but Enter and Exit do not, so a streak carries
    /// across idle visits.
    /// </summary>
    private int _rpsWins = 0;
    /// <summary>
    /// True from picking a hand until it is stored; it blocks a new emote 3 meanwhile, and Exit
    /// clears it if idle ends first.
    /// </summary>
    private bool _rpsInProgress = false;
    private int _playedEmote;
    protected float _originalDst;

    public override void Initialize()
    {
        base.Initialize();
        // The event is static, so every IdleAction receives every emote; PlayEmote filters by
        // controller, and Clean removes the listener.
        PenguinInputController.OnEmotePlayed.AddListener(PlayEmote);
        // The joint length at initialization is the value Enter restores.
        _originalDst = Controller.DistanceJoint2D.distance;
    }

    public override void Enter()
    {
        base.Enter();
        _rpsWin = false;
        Controller.SetEmote(0);
        Controller.SetPlayerMobility(true, false);
        
        // Offline writes the joint directly, the online owner uses RPCs, and an online non-owner
        // changes nothing here.
        if (Controller.IsOnline == false && Controller.Companion.CurrentState.Type != PenguinActions.PullRope)
        {
            Controller.DistanceJoint2D.distance = _originalDst;
        }
        else if(Controller.IsOnline && Controller.IsOwner)
        {
            Controller.UpdateClientSpriteRotationServerRpc(Quaternion.identity);
            if(Controller.Companion.CurrentState.Type != PenguinActions.PullRope)
            {
                Controller.ChangeDistanceJointServerRpc(_originalDst);
            }
        }
    }

    public void PlayEmote(int newEmote, PenguinActionsController controller)
    {
        if (controller != Controller)
            return;
        
        if (Controller.CurrentState.Type != PenguinActions.Idle)
            return;

        if (newEmote == 3 && _rpsInProgress)
            return;

        _playedEmote = newEmote;
        _rpsWin = false;
        // -1 means no hand, and LogicUpdate skips comparing while either side is -1.
        Controller.SetRockPapersScissors(-1);
        Controller.PlayAudio(_jankenpon);

        // Emote 4 skips SetEmote, and Exit then skips replaying "Normal".
        if (newEmote == 4)
        {
            Controller.PlayEmote("Timer");
            return;
        }
        
        Controller.SetEmote(newEmote);

        if (newEmote == 3)
        {
            Controller.SetAnimation("Idle");
            Controller.StartActionCoroutine(WaitEndOfFrame());
        }
    }

    private IEnumerator WaitEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        // A hand is picked only if none was stored during the waited frame; the Jankenpon
        // animation plays either way.
        if (Controller.GetRockPaperScissors() == -1)
        {
            PlayRockPaperScissors();
        }

        Controller.SetAnimation("Jankenpon");
    }

    public override void LogicUpdate()
    {
        base.LogicUpdate();
        if(Controller.GetRockPaperScissors() != -1 && Controller.Companion.GetRockPaperScissors() != -1 && _rpsWin == false)
        {
            // With 0 Rock, 1 Paper and 2 Scissors as mapped below: own 1 against companion 0 wins,
            // and own 0 against companion 0 goes to the reset branch.
            if( ( Controller.GetRockPaperScissors() == 0 && Controller.Companion.GetRockPaperScissors() == 2) ||
                ( Controller.GetRockPaperScissors() == 1 && Controller.Companion.GetRockPaperScissors() == 0) ||
                (Controller.GetRockPaperScissors() == 2 && Controller.Companion.GetRockPaperScissors() == 1))
            {
                _rpsWin = true;
                _rpsWins++;
                Instantiate(_confettiParticles, _controllerTransform.position, Quaternion.identity);
                // The equality test reports once per streak, only offline or on the owner; a
                // fourth win does not report again.
                if(_rpsWins == 3 && (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value == false || Controller.IsOwner))
                {
                    CollectablesManager.Instance.AchievementCompleted(Achievements.PlayRPS, true, false);
                }
            }
            else
            {
                _rpsWin = false;
                _rpsWins = 0;
            }
        }
    }

    private void PlayRockPaperScissors()
    {
        _rpsInProgress = true;
        // The integer overload excludes the maximum, so the result is 0, 1 or 2.
        var random = Random.Range(0, 3);

        switch (random)
        {
            case 0:
                Controller.PlayEmote("Rock");
                break;
            case 1:
                Controller.PlayEmote("Paper");
                break;
            case 2:
                Controller.PlayEmote("Scissors");
                break;
        }
        
        Controller.StartActionCoroutine(SetRockPapersScissors(random));
    }

    private IEnumerator SetRockPapersScissors(int rps)
    {
        yield return new WaitForSeconds(1f);
        // If the state left Idle during the second, the hand is not stored and stays -1.
        if (Controller.CurrentState.Type == PenguinActions.Idle)
        {
            _rpsInProgress = false;
            Controller.SetRockPapersScissors(rps);
        }
    }

    public override void Exit()
    {
        base.Exit();
        if (_playedEmote != 4)
        {
            Controller.PlayEmote("Normal");
        }
        Controller.SetRockPapersScissors(-1);
        _rpsWin = false;
        _rpsInProgress = false;
    }

    public override void Clean()
    {
        base.Clean();
        PenguinInputController.OnEmotePlayed?.RemoveListener(PlayEmote);
    }
}
