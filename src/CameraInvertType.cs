// Horizontal and Vertical are bits (Both has the two); Default follows the camera setting. Stored as a byte in the settings file.
public enum CameraInvertType : byte
{
  Off = 0,
  Horizontal = 1,
  Vertical = 2,
  Both = Horizontal | Vertical,
  Default = 4,
}
