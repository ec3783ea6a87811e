// The namespace that MusicManager and Inventory import (`using ObdaRix;`); nothing of it is used in src/, so it
// holds no types here: declaring it is what lets those imports resolve.
namespace ObdaRix { }
