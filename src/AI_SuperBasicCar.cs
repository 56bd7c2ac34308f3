/// <summary>
/// Original post: https://www.youtube.com/watch?v=WtOKJHvjRYc&t=4130s
/// I added grip and some non physical based forces to help the cars turn better at low speed.
/// </summary>
using UnityEngine;
public class AI_SuperBasicCar : MonoBehaviour
{
    Rigidbody carRigidBody;

    public float aiDesiredSpeed;
    public float speed;

    Vector3 flatVelocity;
    Vector3 carDirection;
    Vector3 flatDirection;
    Vector3 relativeVelocity;
    Vector3 turnVector;
    float slideSpeed;
    /// <summary>
    /// Sign of forward motion: 1 when moving forward or standing still, -1 when moving backwards.
    /// </summary>
    float rev;

    Vector3 engineForce;
    public float steeringInput;
    public float throttelInput;

    float actualTurn;
    float actualGrip;
    Vector3 impulse;

    Vector3 centerOfMass = new Vector3(0, -0.7f, 0.35f);

    float power = 800;
    float maxSpeed = 70;

    float turnSpeed = 3;
    float carGrip = 70;
    float maxSpeedToTurn = 0.2f;
    float throttle = 1.0f;

    void Start()
    {
        carRigidBody = GetComponent<Rigidbody>();
        carRigidBody.centerOfMass = centerOfMass;
    }

    void Update()
    {
        // Forces are computed every frame here and applied in FixedUpdate.
        UpdateCarPhysics();
    }

    void FixedUpdate()
    {
        // Engine force is applied only while the flat speed is below 70.
        if (speed < maxSpeed)
        {
            carRigidBody.AddForce(engineForce * Time.deltaTime);
        }

        // Below 0.2 the method returns before the grip impulse is applied. At exactly 0.2 neither
        // branch matches, so only the impulse is applied.
        if (speed > maxSpeedToTurn)
        {
            carRigidBody.AddTorque(turnVector * Time.deltaTime);
        }
        else if (speed < maxSpeedToTurn)
        {
            return;
        }

        carRigidBody.AddForce(impulse * Time.deltaTime);

    }

    void UpdateCarPhysics()
    {
        flatVelocity.x = carRigidBody.velocity.x;
        flatVelocity.y = 0.0f;
        flatVelocity.z = carRigidBody.velocity.z;

        carDirection = transform.forward;

        flatDirection.x = carDirection.x;
        flatDirection.y = 0;
        flatDirection.z = carDirection.z;

        flatDirection = Vector3.Normalize(flatDirection);

        relativeVelocity = transform.InverseTransformDirection(flatVelocity);
        slideSpeed = Vector3.Dot(transform.right, flatVelocity);
        speed = flatVelocity.magnitude;
        rev = Mathf.Sign(Vector3.Dot(flatVelocity, flatDirection));

        throttle = throttelInput;
        engineForce = flatDirection * (power * throttle) * carRigidBody.mass;

        actualTurn = steeringInput;

        // Steering is mirrored while the car moves backwards.
        if (rev < 0.1f)
            actualTurn = -actualTurn;

        turnVector = transform.up * turnSpeed * actualTurn * carRigidBody.mass * 700f;
        // Grip goes from 100 at standstill to carGrip, 70, at speed 50; for example, speed 25
        // gives 85. Lerp clamps any speed above 50.
        actualGrip = Mathf.Lerp(100, carGrip, speed * 0.02f);
        // The impulse pushes against the sideways slide, scaled by mass and grip.
        impulse = transform.right * (-slideSpeed * carRigidBody.mass * actualGrip);
    }
}
