namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Represents an enumeration of known licensed features
	/// </summary>
	public enum LicensedFeatureType
	{
		MultimediaStorage,
		MultimediaStorage_Space,
		DeviceIpint,
		DeviceNVR16,
		NvrLogic,
		FaceRecognizerChannelBinding,
		FaceTracker,
		LPRDetector,
		ObjectTracker,
		TagAndTrackPro, 
		VmdaChannelBinding,
		VmdaChannelBindingLight,
		TextChannel,
		OfflineAnalytics, 
		FireDetector,
		SmokeDetector,
		FaceRealtime,
		LPRRealtime,
		PeopleCounter,
		QueueDetector,
		FaceRealtimeExternal,
		NeuralCounter,
		NeuralTracker,
		NeuralFilter,
		NeuralFeatureExtractor,
		WaterLevelDetector,
        PoseDetector,
        MedicalMaskDetector,
        FaceTemperatureDetector,
        PPEDetector,
        ACFA,
        ACFAController,
        ACFALoop,
        ACFAReader,
        ACFASensor,
        ACFAFence,
        FaceDetectorVisionLabs,
        PPEDetectorVisionLabs,
        ObjectPresenceDetector,
        VehicleRecognitionRR,
		Dummy
	}
}
