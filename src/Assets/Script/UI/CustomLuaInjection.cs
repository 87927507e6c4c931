/*
 * Serializable slot holding one injectable value, set in the Inspector or from code. The
 * InjectType in type picks which typed field is active: SetValue casts its argument into that
 * field, and GetValue returns that field as an object. Both depend on type having been set first,
 * through SetType or the serialized data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using XLua;

[Serializable]
[LuaCallCSharp(GenFlag.No)]
public class CustomLuaInjection
{
	/// <summary>
	/// Selects the active field. The other fields keep whatever they held, and GetValue ignores
	/// them.
	/// </summary>
	[SerializeField]
	InjectType type;
	[SerializeField]
	GameObject injGameobject;
	[SerializeField]
	Transform injTransform;
	[SerializeField]
	AudioSource injAudioSource;
	[SerializeField]
	AudioClip injAudioClip;
	[SerializeField]
	Animation injAnimation;
	[SerializeField]
	Animator injAnimator;
	[SerializeField]
	Material injMaterial;
	[SerializeField]
	Texture2D injTexture2D;
	[SerializeField]
	Sprite injSprite;
	[SerializeField]
	Collider injCollider;
	[SerializeField]
	Rigidbody injRigidbody;
	[SerializeField]
	Collider2D injCollider2D;
	[SerializeField]
	Rigidbody2D injRigidbody2D;
	[SerializeField]
	Renderer injRenderer;
    [SerializeField]
    ParticleSystem injParticleSystem;
    [SerializeField]
    int injInteger;
	[SerializeField]
	float injFloat;
	[SerializeField]
	string injString;
	[SerializeField]
	Vector3 injVector3;
	[SerializeField]
	Color injColor;
	[SerializeField]
	Text injText;
	[SerializeField]
	Button injButton;
    /// <summary>
    /// Resolves to the UI Image component from UnityEngine.UI.
    /// </summary>
    [SerializeField]
    Image injImage;
    [SerializeField]
    RawImage rawImage;
	[SerializeField]
	VideoClip injVideoClip;
	[SerializeField]
	VideoPlayer injVideoPlayer;
	[SerializeField]
	Shader injShader;
	/// <summary>
	/// Holds any UnityEngine.Object, so SetValue accepts any subclass when the type is Object.
	/// </summary>
	[SerializeField]
	UnityEngine.Object injObject;
	[SerializeField]
	Vector2 injVector2;
	[SerializeField]
	CustomUnityEvent injCustomUnityEvent;
    [SerializeField]
    Slider injSliderBar;
    [SerializeField]
    ScrollRect injScrollView;
    [SerializeField]
    Mask injMask;
    [SerializeField]
    bool injBool;
    /// <summary>
    /// Not touched by SetValue or GetValue; it is reached only as a public field.
    /// </summary>
    [HideInInspector]
	public AnimationCurve	curve;

	/// <summary>
	/// Changing the type neither clears nor converts the old value. GetValue afterwards returns
	/// whatever the newly selected field holds, which is its default if it was never set.
	/// </summary>
	public void SetType(InjectType	type)
	{
		this.type	=	type;
    }


    /// <summary>
    /// The cast matches the current type, so a value of another class throws InvalidCastException,
    /// while null is accepted for reference fields. A type with no case here leaves every field
    /// unchanged.
    /// </summary>
    public void SetValue(object value)
	{
		switch (type)
		{
			case InjectType.Animation:
				injAnimation = (Animation)value;
				break;
            case InjectType.Animatior:
                injAnimator = (Animator)value;
                break;
            case InjectType.AudioClip:
				injAudioClip = (AudioClip)value;
				break;
			case InjectType.AudioSource:
				injAudioSource = (AudioSource)value;
				break;
			case InjectType.Collider:
				injCollider = (Collider)value;
				break;
			case InjectType.Collider2D:
				injCollider2D = (Collider2D)value;
				break;
			case InjectType.Float:
				// Unboxing needs the exact boxed type, so a boxed double, or a boxed int such as
				// 3, throws here even though either converts to float in C#.
				injFloat = (float)value;
				break;
			case InjectType.GameObject:
				injGameobject = (GameObject) value;
				break;
			case InjectType.Integer:
				// Likewise, only a boxed int is accepted, and null throws for every value-type
				// case.
				injInteger = (int)value;
				break;
			case InjectType.Material:
				injMaterial = (Material) value;
				break;
            case InjectType.ParticleSystem:
                injParticleSystem = (ParticleSystem)value;
                break;
            case InjectType.Renderer:
				injRenderer = (Renderer) value;
				break;
			case InjectType.RigidBody:
				injRigidbody = (Rigidbody) value;
				break;
			case InjectType.RigidBody2D:
				injRigidbody2D = (Rigidbody2D) value;
				break;
			case InjectType.Sprite:
				injSprite = (Sprite)value;
				break;

			case InjectType.String:
				injString = (string) value;
				break;
			case InjectType.Texture2d:
				injTexture2D = (Texture2D)value;
				break;
			case InjectType.Transform:
				injTransform = (Transform)value;
				break;
			case InjectType.Vector3:
				// Vector3, Color, Vector2 and bool unbox the same way, so a Vector2 passed for the
				// Vector3 type throws.
				injVector3 = (Vector3) value;
				break;
			case InjectType.Color:
				injColor = (Color)value;
				break;
			case InjectType.Text:
				injText = (Text)value;
				break;
			case InjectType.Button:
				injButton = (Button)value;
				break;
			case InjectType.Image:
				injImage = (Image)value;
				break;
			case InjectType.RawImage:
				this.rawImage = (RawImage)value;
				break;
			case InjectType.VideoClip:
				injVideoClip = (VideoClip)value;
				break;
			case InjectType.VideoPlayer:
				injVideoPlayer = (VideoPlayer)value;
				break;
			case InjectType.Shader:
				injShader = (Shader)value;
				break;
			case InjectType.Object:
				injObject = (UnityEngine.Object)value;
				break;
			case InjectType.Vector2:
				injVector2 = (Vector2)value;
				break;
			case InjectType.CustomUnityEvent:
				injCustomUnityEvent = (CustomUnityEvent)value;
				break;
			case InjectType.SliderBar:
				injSliderBar = (Slider)value;
				break;
			case InjectType.ScrollView:
				injScrollView = (ScrollRect)value;
				break;
			case InjectType.Mask:
				injMask = (Mask)value;
				break;
			case InjectType.Bool:
				injBool = (bool)value;
				break;
		}
	}
	
	/// <summary>
	/// Value-type fields come back boxed, so the caller gets a copy. Changing that copy does not
	/// change the stored field until it is passed back to SetValue.
	/// </summary>
	public object	GetValue()
	{
		switch(type)
		{
		case InjectType.Animation:
			return this.injAnimation;
		case InjectType.Animatior:
			return this.injAnimator;
		case InjectType.AudioClip:
			return this.injAudioClip;
		case InjectType.AudioSource:
			return this.injAudioSource;
		case InjectType.Collider:
			return this.injCollider;
		case InjectType.Collider2D:
			return this.injCollider2D;
		case InjectType.Float:
			// Float, Integer, Vector3, Color, Vector2 and Bool return their default values if
			// never set, never null.
			return this.injFloat;
		case InjectType.GameObject:
			return this.injGameobject;
		case InjectType.Integer:
			return this.injInteger;
		case InjectType.Material:
			return this.injMaterial;
		case InjectType.ParticleSystem:
			return this.injParticleSystem;
		case InjectType.Renderer:
			return this.injRenderer;
		case InjectType.RigidBody:
			return this.injRigidbody;
		case InjectType.RigidBody2D:
			return this.injRigidbody2D;
		case InjectType.Sprite:
			return this.injSprite;
		case InjectType.String:
			return this.injString;
		case InjectType.Texture2d:
			return this.injTexture2D;
		case InjectType.Transform:
			return this.injTransform;
		case InjectType.Vector3:
			return this.injVector3;
		case InjectType.Color:
			return this.injColor;
		case InjectType.Text:
			return this.injText;
		case InjectType.Button:
			return this.injButton;
		case InjectType.Image:
			return this.injImage;
		case InjectType.RawImage:
			return this.rawImage;
		case InjectType.VideoClip:
			return this.injVideoClip;
		case InjectType.VideoPlayer:
			return this.injVideoPlayer;
		case InjectType.Shader:
			return this.injShader;
		case InjectType.Object:
			return this.injObject;
		case InjectType.Vector2:
			return this.injVector2;
		case InjectType.CustomUnityEvent:
			return this.injCustomUnityEvent;
		case InjectType.SliderBar:
			return this.injSliderBar;
		case InjectType.ScrollView:
			return this.injScrollView;
		case InjectType.Mask:
			return this.injMask;
		case InjectType.Bool:
			return this.injBool;
		}

		// Reached only for a type with no case above.
		return null;
	}
}
