// Stand-in for Cinemachine 2.x: virtual cameras and extensions; no camera pipeline runs here, the host runs an extension's stage.
using System;
using UnityEngine;

namespace Cinemachine
{
    public static class CinemachineCore
    {
        public enum Stage { Body, Aim, Noise, Finalize }
    }

    public struct CameraState
    {
        public Vector3 RawPosition { get; set; }
    }

    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
    }

    /// <summary>Changes the state of the virtual camera it sits on after each pipeline stage
    /// (the host: UnityHost.CinemachineHost.PostPipelineStage).</summary>
    public class CinemachineExtension : MonoBehaviour
    {
        protected virtual void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
        }

        internal void RunStage(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime) =>
            PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveDuringPlayAttribute : Attribute
    {
    }
}

namespace UnityHost
{
    public static class CinemachineHost
    {
        /// <summary>The virtual camera on the extension's object finished a stage: an enabled extension
        /// changes the state, and the state it leaves is returned.</summary>
        public static Cinemachine.CameraState PostPipelineStage(Cinemachine.CinemachineExtension extension,
            Cinemachine.CinemachineCore.Stage stage, Cinemachine.CameraState state, float deltaTime = 0f)
        {
            if (extension.isActiveAndEnabled)
                extension.RunStage(extension.GetComponent<Cinemachine.CinemachineVirtualCameraBase>(), stage, ref state, deltaTime);
            return state;
        }
    }
}
