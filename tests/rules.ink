// Edge cases for the rules tests, played through the same scene: ability costs and looks, invisible choices.
EXTERNAL addAbility(name)
VAR location = "none"
VAR fade = "none"
VAR specialMusic = "none"
VAR timed = 0
VAR HP = 3
VAR cont = 1
VAR activeC = false
VAR battleMusic = false
Pick one.
+ [Free(social] -> Attack
+ [Lift(implant 1] -> Attack
+ [Push(pk] -> Attack
+ [Walk] -> Attack

=== function addAbility(name) ===
~ return

=== Attack ===
~ timed = 1
Brace.
+ [(invisible] First. -> END
+ [(invisible] Second. -> END
