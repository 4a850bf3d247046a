// Stand-in for the Rewired–PlayMaker integration's Player base actions (compiled with src: they derive from src's BaseFsmStateAction).
namespace Rewired.Integration.PlayMaker
{
    using HutongGames.PlayMaker;
    using Rewired;

    /// <summary>Acts on the Player playerId names; a missing Player is logged and nothing is done.</summary>
    public abstract class RewiredPlayerFsmStateAction : BaseFsmStateAction
    {
        [RequiredField]
        [Tooltip("The Rewired Player id.")]
        public FsmInt playerId = 0;

        protected Player Player => playerId == null ? null : ReInput.players.GetPlayer(playerId.Value);

        public override void Reset()
        {
            base.Reset();
            playerId = 0;
        }

        protected override bool ValidateVars()
        {
            if (!base.ValidateVars()) return false;
            if (Player == null)
            {
                LogError($"Rewired Player {playerId?.Value} does not exist.");
                return false;
            }
            return true;
        }
    }

    public abstract class RewiredPlayerInputBehaviorFsmStateAction : RewiredPlayerFsmStateAction
    {
        [RequiredField]
        [Tooltip("The name of the Input Behavior.")]
        public FsmString behaviorName = "Default";

        protected InputBehavior Behavior => Player?.controllers.maps.GetInputBehavior(behaviorName?.Value);

        public override void Reset()
        {
            base.Reset();
            behaviorName = "Default";
        }

        protected override bool ValidateVars()
        {
            if (!base.ValidateVars()) return false;
            if (Behavior == null)
            {
                LogError($"Input Behavior \"{behaviorName?.Value}\" does not exist.");
                return false;
            }
            return true;
        }
    }

    public abstract class RewiredPlayerLayoutManagerFsmStateAction : RewiredPlayerFsmStateAction
    {
        protected ControllerMapLayoutManager LayoutManager => Player?.controllers.maps.layoutManager;
    }

    public abstract class RewiredPlayerLayoutManagerGetBoolFsmStateAction : RewiredPlayerLayoutManagerFsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the result in a bool variable.")]
        public FsmBool storeValue = false;

        public override void Reset()
        {
            base.Reset();
            storeValue = false;
        }
    }

    /// <summary>Sets a bool of the layout manager's rule set with the tag ruleSetTag.</summary>
    public abstract class RewiredPlayerLayoutManagerRuleSetSetBoolFsmStateAction : RewiredPlayerLayoutManagerFsmStateAction
    {
        [RequiredField]
        [Tooltip("The tag of the rule set.")]
        public FsmString ruleSetTag = "";

        [Tooltip("The value to set.")]
        public FsmBool value = false;

        protected ControllerMapLayoutManager.RuleSet RuleSet => LayoutManager?.ruleSets.Find(r => r.tag == ruleSetTag?.Value);

        public override void Reset()
        {
            base.Reset();
            ruleSetTag = "";
            value = false;
        }

        protected override bool ValidateVars()
        {
            if (!base.ValidateVars()) return false;
            if (RuleSet == null)
            {
                LogError($"The Layout Manager has no rule set tagged \"{ruleSetTag?.Value}\".");
                return false;
            }
            return true;
        }
    }

    public abstract class RewiredPlayerMapEnablerFsmStateAction : RewiredPlayerFsmStateAction
    {
        protected ControllerMapEnabler MapEnabler => Player?.controllers.maps.mapEnabler;
    }

    /// <summary>Sets a bool of the map enabler's rule set with the tag ruleSetTag.</summary>
    public abstract class RewiredPlayerMapEnablerRuleSetSetBoolFsmStateAction : RewiredPlayerMapEnablerFsmStateAction
    {
        [RequiredField]
        [Tooltip("The tag of the rule set.")]
        public FsmString ruleSetTag = "";

        [Tooltip("The value to set.")]
        public FsmBool value = false;

        protected ControllerMapEnabler.RuleSet RuleSet => MapEnabler?.ruleSets.Find(r => r.tag == ruleSetTag?.Value);

        public override void Reset()
        {
            base.Reset();
            ruleSetTag = "";
            value = false;
        }

        protected override bool ValidateVars()
        {
            if (!base.ValidateVars()) return false;
            if (RuleSet == null)
            {
                LogError($"The Map Enabler has no rule set tagged \"{ruleSetTag?.Value}\".");
                return false;
            }
            return true;
        }
    }

    /// <summary>Acts on the Player's Action Element Map with the id actionElementMapId.</summary>
    public abstract class RewiredActionElementMapFsmStateAction : RewiredPlayerFsmStateAction
    {
        [RequiredField]
        [Tooltip("The id of the Action Element Map.")]
        public FsmInt actionElementMapId = 0;

        protected ActionElementMap aem => actionElementMapId == null ? null : Player?.controllers.maps.GetElementMap(actionElementMapId.Value);

        public override void Reset()
        {
            base.Reset();
            actionElementMapId = 0;
        }

        protected override bool ValidateVars()
        {
            if (!base.ValidateVars()) return false;
            if (aem == null)
            {
                LogError($"Player {playerId.Value} has no Action Element Map {actionElementMapId?.Value}.");
                return false;
            }
            return true;
        }
    }
}
