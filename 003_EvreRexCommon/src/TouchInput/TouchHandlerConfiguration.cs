/*
 * Holds a set of touch-handling settings, each starting at a built-in default. Alongside them are
 * ShouldSerializeX/ResetX methods that follow the component-model naming convention designers and
 * PropertyGrid use to decide whether a value is written out and to restore it. The constructor
 * copies every default into its configured field, so a new instance returns false from each
 * ShouldSerialize method. The three length settings share names with the array-length parameters
 * of TouchHandler's longer constructor.
 */
using System;

namespace EvreRex.Common.TouchInput
{
    public class TouchHandlerConfiguration
    {
        // default properties
        private float m_DefaultBrakingSpeed = 0.005f;
        private int m_DefaultAnimationFrameInterval = 40;
        private int m_DefaultAvgFilterLength = 3;
        private int m_DefaultDragHistoryLength = 5;
        private int m_DefaultMovingHistoryLength = 5;
        private int m_DefaultDragTreshold = 5;
        private float m_DefaultMaxKineticVelocity = 1.5f;
        private int m_DefaultElasticReturnTime = 200;
        private Boolean m_DefaultKineticDragEnabled = true;
        /// <summary>
        /// The default overdrag distance here is 20 pixels.
        /// </summary>
        private int m_DefaultMaxOverdragDistance = 20;

        // configured properties
        private float m_BrakingSpeed;
        private int m_AnimationFrameInterval;
        private int m_AvgFilterLength;
        private int m_DragHistoryLength;
        private int m_MovingHistoryLength;
        private int m_DragTreshold;
        private float m_MaxKineticVelocity;
        private int m_ElasticBoundRetunTime;
        private Boolean m_KineticDragEnabled;
        private int m_MaxOverdragDistance;

        // accessors
        public float BrakingSpeed
        {
            set
            {
                m_BrakingSpeed = value;
            }
            get
            {
                return m_BrakingSpeed;
            }
        }
        /// <summary>
        /// Float comparison is exact, so any value other than exactly 0.005f counts as changed.
        /// </summary>
        protected virtual Boolean ShouldSerializeBrakingSpeed()
        {
            return !(m_BrakingSpeed == m_DefaultBrakingSpeed);
        }
        /// <summary>
        /// Restores the braking speed to 0.005f, after which ShouldSerializeBrakingSpeed returns
        /// false.
        /// </summary>
        protected virtual void ResetBrakingSpeed()
        {
            m_BrakingSpeed = m_DefaultBrakingSpeed;
        }
        public int AnimationFrameInterval
        {
            set
            {
                m_AnimationFrameInterval = value;
            }
            get
            {
                return m_AnimationFrameInterval;
            }
        }
        /// <summary>
        /// True when the frame interval differs from 40 ms.
        /// </summary>
        protected virtual Boolean ShouldSerializeAnimationFrameInterval()
        {
            return !(m_AnimationFrameInterval == m_DefaultAnimationFrameInterval);
        }
        protected virtual void ResetAnimationFrameInterval()
        {
            m_AnimationFrameInterval = m_DefaultAnimationFrameInterval;
        }
        /// <summary>
        /// Number of samples the averaging filter keeps; 3 by default.
        /// </summary>
        public int AvgFilterLength
        {
            set
            {
                m_AvgFilterLength = value;
            }
            get
            {
                return m_AvgFilterLength;
            }
        }
        /// <summary>
        /// True when the averaging length differs from 3.
        /// </summary>
        protected virtual Boolean ShouldSerializeAvgFilterLength()
        {
            return !(m_AvgFilterLength == m_DefaultAvgFilterLength);
        }
        protected virtual void ResetAvgFilterLength()
        {
            m_AvgFilterLength = m_DefaultAvgFilterLength;
        }
        /// <summary>
        /// Drag history length, 5 by default.
        /// </summary>
        public int DragHistoryLength
        {
            set
            {
                m_DragHistoryLength = value;
            }
            get
            {
                return m_DragHistoryLength;
            }
        }
        /// <summary>
        /// True when the drag history length differs from 5.
        /// </summary>
        protected virtual Boolean ShouldSerializeDragHistoryLength()
        {
            return !(m_DragHistoryLength == m_DefaultDragHistoryLength);
        }
        protected virtual void ResetDragHistoryLength()
        {
            m_DragHistoryLength = m_DefaultDragHistoryLength;
        }
        public int MovingHistoryLength
        {
            set
            {
                m_MovingHistoryLength = value;
            }
            get
            {
                return m_MovingHistoryLength;
            }
        }
        /// <summary>
        /// True when the moving history length differs from 5.
        /// </summary>
        protected virtual Boolean ShouldSerializeMovingHistoryLength()
        {
            return !(m_MovingHistoryLength == m_DefaultMovingHistoryLength);
        }
        protected virtual void ResetMovingHistoryLength()
        {
            m_MovingHistoryLength = m_DefaultMovingHistoryLength;
        }
        public int DragTreshold
        {
            set
            {
                m_DragTreshold = value;
            }
            get
            {
                return m_DragTreshold;
            }
        }
        /// <summary>
        /// True when the drag threshold differs from 5 pixels.
        /// </summary>
        protected virtual Boolean ShouldSerializeDragTreshold()
        {
            return !(m_DragTreshold == m_DefaultDragTreshold);
        }
        protected virtual void ResetDragTreshold()
        {
            m_DragTreshold = m_DefaultDragTreshold;
        }
        public float MaxKineticVelocity
        {
            set
            {
                m_MaxKineticVelocity = value;
            }
            get
            {
                return m_MaxKineticVelocity;
            }
        }
        /// <summary>
        /// Exact float comparison against 1.5f.
        /// </summary>
        protected virtual Boolean ShouldSerializeMaxKineticVelocity()
        {
            return !(m_MaxKineticVelocity == m_DefaultMaxKineticVelocity);
        }
        protected virtual void ResetMaxKineticVelocity()
        {
            m_MaxKineticVelocity = m_DefaultMaxKineticVelocity;
        }
        /// <summary>
        /// Stores any value as given; no minimum is applied here, unlike
        /// TouchHandler.ElasticBoundReturnTime, which raises values below one animation interval.
        /// </summary>
        public int ElasticBoundReturnTime
        {
            set
            {
                m_ElasticBoundRetunTime = value;
            }
            get
            {
                return m_ElasticBoundRetunTime;
            }
        }
        /// <summary>
        /// True when the return time differs from 200.
        /// </summary>
        protected virtual Boolean ShouldSerializeElasticBoundReturnTime()
        {
            return !(m_ElasticBoundRetunTime == m_DefaultElasticReturnTime);
        }
        protected virtual void ResetElasticBoundRetunTime()
        {
            m_ElasticBoundRetunTime = m_DefaultElasticReturnTime;
        }
        public Boolean KineticDragEnabled
        {
            set
            {
                m_KineticDragEnabled = value;
            }
            get
            {
                return m_KineticDragEnabled;
            }
        }
        /// <summary>
        /// True only when kinetic drag has been turned off, since the default is true.
        /// </summary>
        protected virtual Boolean ShouldSerializeKineticDragEnabled()
        {
            return !(m_KineticDragEnabled == m_DefaultKineticDragEnabled);
        }
        protected virtual void ResetKineticDragEnabled()
        {
            m_KineticDragEnabled = m_DefaultKineticDragEnabled;
        }
        public int MaxOverdragDistance
        {
            set
            {
                m_MaxOverdragDistance = value;
            }
            get
            {
                return m_MaxOverdragDistance;
            }
        }
        /// <summary>
        /// True when the overdrag distance differs from 20.
        /// </summary>
        protected virtual Boolean ShouldSerializeMaxOverdragDistance()
        {
            return !(m_MaxOverdragDistance == m_DefaultMaxOverdragDistance);
        }
        protected virtual void ResetMaxOverdragDistance()
        {
            m_MaxOverdragDistance = m_DefaultMaxOverdragDistance;
        }

        /// <summary>
        /// Assigns every configured field from its default, so each setting starts equal to its
        /// default.
        /// </summary>
        public TouchHandlerConfiguration()
        {
            m_DragTreshold = m_DefaultDragTreshold;
            m_ElasticBoundRetunTime = m_DefaultElasticReturnTime;
            m_KineticDragEnabled = m_DefaultKineticDragEnabled;
            m_MaxKineticVelocity = m_DefaultMaxKineticVelocity;
            m_MaxOverdragDistance = m_DefaultMaxOverdragDistance;
            m_AnimationFrameInterval = m_DefaultAnimationFrameInterval;
            m_AvgFilterLength = m_DefaultAvgFilterLength;
            m_BrakingSpeed = m_DefaultBrakingSpeed;
            m_MovingHistoryLength = m_DefaultMovingHistoryLength;
            m_DragHistoryLength = m_DefaultDragHistoryLength;
        }
    }
}
